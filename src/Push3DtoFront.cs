using UnityEngine;

/// <summary>
/// Puts this renderer on the named sorting layer when it starts.
/// </summary>
public class Push3DtoFront : MonoBehaviour
{
    public string layerToPushTo;
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Renderer>().sortingLayerName = layerToPushTo;
    }
}
