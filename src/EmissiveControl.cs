using UnityEngine;

public class EmissiveControl : MonoBehaviour
{
    public Color emisiveColor;
    public Material mat;
    // Start is called before the first frame update
    void Start()
    {
        // This writes to the shared material asset, so every user of it is affected.
        mat.SetFloat("_Alpha", 0);
    }
}
