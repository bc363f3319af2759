using UnityEngine;
using UnityEngine.UI;

public class WebRTCRestartButton : MonoBehaviour

{
    // Start is called before the first frame update
    void Start()
    {
        // Clicks are ignored while no player exists; otherwise the stream is closed and
        // reconnected.
        this.GetComponent<Button>().onClick.AddListener(delegate
        {
            if (CockpitLoader.webRTCPlayer != null)
            {
                SoundManager.instance.PlayButtonClick();
                CockpitLoader.webRTCPlayer.ResetWatch();
            }
        });
    }

    // Update is called once per frame
    void Update()
    {
    }
}
