/*
 * Holds one ladder mark's RectTransform, its TextMeshPro label and the value it currently shows.
 * Lader reads and rewrites all three.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LaderItem : MonoBehaviour
{
    public Text text;
    public RectTransform rectTrans;
    public float itemValue;
    public TMP_Text m_TmpText;
    public Transform m_Trans;

    private void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
        m_TmpText = GetComponent<TextMeshPro>();
    }
}
