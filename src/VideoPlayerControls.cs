/*
 * Holds references to the play, previous and next buttons and to the play and pause sprites, with
 * a play flag that starts true.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoPlayerControls : MonoBehaviour
{
    public Button playButton;
    public Button prevButton;
    public Button nextButton;
    bool play=true;
    Image image;
    [SerializeField] private Sprite PlaySprite, PauseSprite;
    // Start is called before the first frame update
    void Start()
    {
        
    }
}
