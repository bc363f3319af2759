/*
 * Labels four range markings on each side as (i+1)*5*scale. Scale 1 gives 5, 10, 15, 20 and scale
 * 10 gives 50 to 200. Both arrays need at least four entries.
 */
using UnityEngine;
using TMPro;

public class RadarDisplay : MonoBehaviour
{
    public TMP_Text[] rightValues;
    public TMP_Text[] leftValues;

    // Start is called before the first frame update
    void Start()
    {
        SetScale(1);
    }

    public void SetScale(int scale)
    {
        for (int i = 0; i < 4; i++)
        {
            int value = (i + 1) * 5 * scale;
            rightValues[i].text = value+"";
            leftValues[i].text = "-" + value;
        }
    }
}
