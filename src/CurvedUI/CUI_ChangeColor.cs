/*
 * Public methods set the color of the attached Renderer's material to cyan, blue or white,
 * fetching the Renderer again on every call.
 */
using UnityEngine;

namespace CurvedUI
{
//A small script to change button colors

public class CUI_ChangeColor : MonoBehaviour
{
    public void turnCyan()
        {
            GetComponent<Renderer>().material.color = Color.cyan;
        }

    public void turnBlue()
        {
            GetComponent<Renderer>().material.color = Color.blue;
        }

        public void turnWhite()
        {
            GetComponent<Renderer>().material.color = Color.white;
        }
}
}
