/*
 * Applies one color to each listed material asset, so every renderer using those materials
 * changes; a null array is skipped.
 */
using UnityEngine;

public class ColorSetter : MonoBehaviour
{
    public Material[] materials;
    public void SetColor(Color color)
    {
        if (materials != null)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].color = color;
            }
        }
    }
}
