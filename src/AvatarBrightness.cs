using UnityEngine;
// sets a fixed base color on the avatar material
public class AvatarBrightness : MonoBehaviour
{
    void Start()
    {
        // Creating a material instance through .material affects only this renderer, not other
        // objects that share the material.
        GetComponent<Renderer>().material.SetColor("_BaseColor", new Color32(200, 200, 200, 255));
    }
}
