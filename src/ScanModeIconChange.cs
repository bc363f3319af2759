/*
 * Sets this object's Image to the sprite for the scan mode whenever MissionSelection raises
 * MissionIndexChanged, and resizes the image to the sprite's native size. The mission index
 * argument is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanModeIconChange : MonoBehaviour
{
    [SerializeField] private Sprite[] iconSprites;

    private Image iconImage;

    void Start()
    {
        iconImage = GetComponent<Image>();
        MissionSelection.MissionIndexChanged += OnScanModeChanged;
    }

    private void OnDestroy()
    {
        MissionSelection.MissionIndexChanged -= OnScanModeChanged;
    }

    public void OnScanModeChanged(int scanMode, int scanIndex)
    {
        // Modes with no sprite, for example 4 with only four sprites, leave the current icon
        // unchanged.
        if (scanMode < iconSprites.Length)
        {
            iconImage.sprite = iconSprites[scanMode];
            iconImage.SetNativeSize();
        }
    }
}
