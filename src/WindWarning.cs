/*
 * Shows the wind warning level as a sprite, kept hidden until TSfsManager raises OnWindWarning.
 * The object is deactivated at start during simulator play or for crew members, though its
 * subscription is already in place.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WindWarning : MonoBehaviour
{
    [SerializeField] private Sprite[] levelSprites;
   

    private Image _image;

    void Start()
    {
        TSfsManager.OnWindWarning += SetValue;
        _image = GetComponent<Image>();
        _image.enabled = false;
        if (GameManager.playFromSimulator || GameManager.isCrewMember)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        TSfsManager.OnWindWarning -= SetValue;
    }

    public void SetValue()
    {
        if(TSfsManager.WindWarningData==null)
            return;
        int zValue = TSfsManager.WindWarningData.GetInt("l");
        // This also reactivates an object that was hidden in Start.
        _image.gameObject.SetActive(true);
        _image.enabled = true;
        // Levels at or beyond the sprite count leave the current sprite showing.
        if (zValue < levelSprites.Length)
        {
            _image.sprite = levelSprites[zValue];
        }
    }
}
