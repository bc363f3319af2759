/*
 * Colors sensor materials from SensorValuesChanged readings, blending from endColor at 0 to
 * startColor at 1 and above. Null readings, and a silence longer than one second, reset the
 * materials to the default color. SetColor retints the middle box, replaces that default and
 * copies its alpha into both blend colors.
 */
using UnityEngine;

public class SensorData : MonoBehaviour
{
    public Material[] materials;
    public Material middleboxMaterial;
    public Color startColor;
    public Color endColor;
    /// <summary>
    /// The components are divided by 255 to get the 0 to 1 range that Color uses.
    /// </summary>
    Color defaultColor = new Color(24, 117, 140, 255) / 255.0f;
    float lastSensorUpdate;
    void Awake()
    {
        RemoteObjectEvents.SensorValuesChanged += OnSensorValuesChanged;
    }

    void OnDestroy()
    {
        RemoteObjectEvents.SensorValuesChanged -= OnSensorValuesChanged;
    }
    void Update()
    {
        if(Time.time-lastSensorUpdate>1)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].color = defaultColor;
            }
        }
    }
    public void OnSensorValuesChanged(float?[] values)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            // Materials beyond the reading count keep their current color.
            if (i < values.Length)
            {
                if (values[i] == null) materials[i].color = defaultColor;
                else if (values[i] < 1) materials[i].color = Color.Lerp(endColor, startColor, (float)values[i]);
                else materials[i].color = startColor;
            }
        }
        lastSensorUpdate = Time.time;
    }

    public void SetColor(Color color)
    {
        middleboxMaterial.color = color;
        defaultColor = color;
        startColor.a = color.a;
        endColor.a = color.a;
    }
}
