using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI {
/// <summary>
/// Script connected to the "Circular" canvas, changes the loading circle text based on time
/// </summary>
public class CUI_AnimateCurvedFillOnStart : MonoBehaviour {

	void Update () {

        CurvedUISettings cuis = GetComponent<CurvedUISettings>();
        Text myText = GetComponentInChildren<Text>();

        // For the first 1.5 s of play time the fill flickers between 0 and 0.15 using Perlin
        // noise.
        if (Time.time < 1.5f) {
            cuis.fillAmount = Mathf.PerlinNoise(Time.time * 30.23234f, Time.time * 30.2313f) * 0.15f;
            myText.text = "Accesing Mainframe...";
        }
		else if (Time.time < 2.5f){
		    // Between 1.5 s and 2.5 s the fill grows by 3 per second, reaching full within about a
		    // third of a second. After 2.5 s it stays unchanged.
		    cuis.fillAmount = Mathf.Clamp(cuis.fillAmount + Time.deltaTime * 3, 0, 1f);
            myText.text = "Mainframe Active";
        }
    }
}
}
