/*
 * Plays a past session from a URL in a newly spawned 2D player and hides the environment and main
 * menu while it runs. StopPlayback reverses both. A single instance is exposed through a static
 * field set in Awake, so callers must run after it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;

public class PastSessionVideoManager : MonoBehaviour
{
    [SerializeField] private MediaPlayer _mediaPlayer;
    [SerializeField] private GameObject evironment,mainMenu;
    [SerializeField] private GameObject player2DPrefab, player3DPrefab;
    public static PastSessionVideoManager Instance;

    public AudioSource audioSource;
    void Awake()
    {
        Instance=this;
    }

    public void PlayUrl(string url)
    {
        audioSource.Stop();
        Debug.Log("url "+ url);
        // Every call spawns a new player and overwrites this field, so StopPlayback destroys only
        // the most recently spawned one.
        _mediaPlayer = Instantiate(player2DPrefab).GetComponent<MediaPlayer>();
        _mediaPlayer.OpenMedia(new MediaPath(url,MediaPathType.AbsolutePathOrURL), autoPlay: true);
        Debug.Log("url path "+_mediaPlayer.MediaPath.Path);

        evironment.SetActive(false);
        mainMenu.SetActive(false);
    }

    public void StopPlayback()
    {
        _mediaPlayer.Stop();
        Destroy(_mediaPlayer.gameObject);
        evironment.SetActive(true);
        mainMenu.SetActive(true);
    }
}
