using UnityEngine;

/// <summary>
/// Rotates a UI line so it points from p1 toward p2.
/// </summary>
public class LineTest : MonoBehaviour
{
    public RectTransform p1;
    public RectTransform p2;
    public RectTransform line;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector2 pos1 = p2.anchoredPosition;
        Vector2 pos2 = p1.anchoredPosition;
        var angle = Mathf.Atan2(pos1.y - pos2.y, pos1.x - pos2.x) * Mathf.Rad2Deg;

        // Subtracts 90 degrees because the line's length runs along its local Y axis.
        line.localRotation = Quaternion.Euler(0, 0, angle - 90);

    }
}
