/*
 * A scrolling number ladder. Child LaderItem marks sit one unit apart and are labeled index times
 * scale. Update moves currentValue toward the target, shifts the ladder down by
 * currentValue/scale, and moves marks from one end to the other so a fixed set covers any value.
 * The values list is kept in order from the lowest mark to the highest.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using TMPro;

public class Lader : MonoBehaviour
{
    public List<LaderItem> values;
    public float currentValue;
    public Text currentValueText;
    public TMP_Text m_ValueText;
    public float targetValue;
    public Transform m_Trans;
    public float scale = 10;
    public bool isLeft = true;
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    public Vector3 position;

    // Start is called before the first frame update
    void Start()
    {
        // The initial order of marks, and so their starting heights, comes from the child order in
        // the hierarchy.
        LaderItem[] items = GetComponentsInChildren<LaderItem>();
        m_Trans = GetComponent<Transform>();
        Debug.Log("items "+ items.Length);
        values = new List<LaderItem>();
        values.AddRange(items);
        SetScale(scale);
    }

    public void SetScale(float newScale)
    {
        scale = newScale;
        for (int i = 0; i < values.Count; i++)
        {
            // Mark i is placed at height i and labeled i*scale. With scale 10, mark 2 reads "-
            // 20". Marks go back to heights 0 and up; Update then moves them to follow the current
            // value.
            values[i].itemValue = i;
            if (isLeft)
            {
                values[i].m_TmpText.text = "- " + (i * scale);
                values[i].rectTrans.anchoredPosition = new Vector2(0, (i));
            }
            else
            {
                values[i].m_TmpText.text = (i * scale) + " -";
                values[i].rectTrans.anchoredPosition = new Vector2(0, (i));
            }
        }
    }

    public void SetTarget(float target)
    {
        targetValue = target;
    }

    // Update is called once per frame
    void Update()
    {
        currentValue = Mathf.Lerp(currentValue, targetValue, 0.2f);

        // At a value of 50 with scale 10, the ladder moves to -4.8, so the mark for 50 sits 0.2
        // above the origin.
        position.y = (float)-currentValue / scale+0.2f;

        m_Trans.localPosition = position;
        // The readout cuts off the fraction rather than rounding it.
        m_ValueText.text = ((int)currentValue) + "";

        // When the lowest mark falls 2 or more units below the current value, it moves to one unit
        // above the highest mark. With scale 10 and a value of 35, the limit is 1.5, so a lowest
        // mark at 1 moves to the top. Only one mark moves per frame, so a large jump takes several
        // frames to fill in.
        if (values[0].itemValue <= (float)currentValue / scale - 2)
        {
            LaderItem item = values[0];
            item.itemValue = values[values.Count - 1].rectTrans.anchoredPosition.y + 1;
            if (isLeft)
            {
                item.m_TmpText.text = "- " + ((int)item.itemValue * scale);
                item.rectTrans.anchoredPosition = new Vector2(0, item.itemValue);
            }
            else
            {
                item.m_TmpText.text = ((int)item.itemValue * scale)+" -";
                item.rectTrans.anchoredPosition = new Vector2(0, item.itemValue);
            }
            values.RemoveAt(0);
            values.Add(item);

        }

        // The reverse case. A highest mark more than 2 units above the current value moves to one
        // unit below the lowest mark.
        if (values[values.Count - 1].itemValue > (float)currentValue / scale + 2)
        {
            LaderItem item = values[values.Count - 1];
            item.itemValue = values[0].rectTrans.anchoredPosition.y - 1;
            if (isLeft)
            {
                item.m_TmpText.text = "- " + ((int)item.itemValue * scale);
                item.rectTrans.anchoredPosition = new Vector2(0, item.itemValue);
            }
            else
            {
                item.m_TmpText.text = ((int)item.itemValue * scale) + " -";
                item.rectTrans.anchoredPosition = new Vector2(0, item.itemValue);
            }
            values.RemoveAt(values.Count - 1);
            values.Insert(0, item);

        }
    }
}
