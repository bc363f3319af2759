/*
 * Shows one text box whose scale is a multiple of its starting scale, which Load must capture
 * before any UpdateTextBox call.
 */
using UnityEngine;
using TMPro;

public class TextBoxDisplay: MonoBehaviour
{
    [SerializeField] TMP_Text text;

    Vector3 scale;

    public void UpdateTextBox(string txt, float textscale)
    {
        text.text = txt;
        this.transform.localScale = scale * textscale;
    }

    public void Load()
    {
        scale = this.transform.localScale;
    }
}
