/*
 * A base component that keeps a geographic coordinate and caches its own transform for map
 * positioning code.
 */
using Mapbox.Utils;
using UnityEngine;

public class MapMarker : MonoBehaviour
{
    public Vector2d geoLoaction;
    public Transform markerTrans;

    private void Awake()
    {
        markerTrans = this.gameObject.transform;
       
    }
}
