using Mapbox.Unity.Map;
using Mapbox.Utils;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds a prefab reference only; it adds no behaviour.
/// </summary>
public class ARMarkerGrounUnit : MonoBehaviour
{
    [SerializeField]
    private GameObject arMakerPrefab;
    // Start is called before the first frame update
    void Start()
    {

    }
}
