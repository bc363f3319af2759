using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WindWarning : MonoBehaviour
{
    [SerializeField] private Sprite[] levelSprites;
   

    private Image _image;

    void Start()
    {
        // Subscribes before the object may be deactivated, so OnDestroy's unsubscribe still
        // matches.
        BeaufortUpdater.onValue += SetValue;
        _image = GetComponent<Image>();
        _image.enabled = false;
        if (GameStateManager.isFlightSimulator || GameStateManager.isCrewMode)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        BeaufortUpdater.onValue -= SetValue;
    }

    public void SetValue()
    {
        if(BeaufortUpdater.beaufortValues==null)
            return;
        // Level index picks the sprite; values at or past the sprite count keep the previous
        // sprite while still showing the image.
        int zValue = BeaufortUpdater.beaufortValues.GetInt("l");
        _image.gameObject.SetActive(true);
        _image.enabled = true;
        if (zValue < levelSprites.Length)
        {
            _image.sprite = levelSprites[zValue];
        }
    }
}
