/*
 * Drives a scrolling altitude ladder. The panel slides down as a rising value grows, and a fixed
 * pool of tick items is recycled between the ends of the list so that ticks keep surrounding the
 * current value. The list stays ordered by itemValue, one unit apart, with the lowest tick first,
 * and the wrap checks in Update depend on that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AltitudeTest : MonoBehaviour
{
    public List<LaderItem> values;
    public Text currentValueText;
    public RectTransform panelTrans;

    public float targetValue;
    public float currentValue;
    float lastValue;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < values.Count; i++)
        {
            // Item i sits at height i and is labelled i*100; for example, i = 2 is placed at y 2
            // and shows "- 200".
            values[i].itemValue = i;
            values[i].rectTrans.anchoredPosition = new Vector2(0.045f, i);
            values[i].text.text = "- " + (i * 100);
        }
    }

    // Update is called once per frame
    void Update()
    {
        targetValue += Time.deltaTime;
        // Each frame closes 20% of the remaining gap, so the shown value trails the target.
        currentValue = Mathf.Lerp(currentValue, targetValue, 0.2f);
        panelTrans.anchoredPosition = new Vector2(0, -currentValue);
        currentValueText.text = ((int)(currentValue * 100)).ToString();
        // When the lowest tick falls more than 3 units below the value, it moves to one unit above
        // the highest tick and goes to the list's end. For example, with the highest tick at 9 it
        // lands at 10, labelled "- 1000". At most one tick moves per frame.
        if (values[0].itemValue < currentValue-3)
        {
            LaderItem item = values[0];
            item.itemValue = values[values.Count-1].rectTrans.anchoredPosition.y+1;
            item.text.text = "- " + ((int)item.itemValue*100);
            item.rectTrans.anchoredPosition = new Vector2(0.045f, item.itemValue);
            values.RemoveAt(0);
            values.Add(item);
        }
        // This is the mirror case: a tick more than 2 units above the value moves to one unit
        // below the lowest tick.
        if (values[values.Count - 1].itemValue > currentValue +2)
        {
            LaderItem item = values[values.Count - 1];
            item.itemValue = values[0].rectTrans.anchoredPosition.y - 1;
            item.text.text = "- " + (((int)item.itemValue) * 100);
            item.rectTrans.anchoredPosition = new Vector2(0.045f, item.itemValue);
            values.RemoveAt(values.Count - 1);
            values.Insert(0, item);
        }
        lastValue = currentValue;
    }
}
