// Stand-in for the Mapbox Maps SDK for Unity (the map component and its options): own code written from the
// project's callers. The map keeps its centre and zoom and does the geo/world math; it fetches and draws no tiles.
using System;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity.Map
{
    public enum ImagerySourceType { MapboxStreets, MapboxSatellite }

    /// <summary>The map's imagery layer: keeps the chosen source.</summary>
    public class ImageryLayer
    {
        public ImagerySourceType LayerSource { get; private set; }

        public void SetLayerSource(ImagerySourceType source) => LayerSource = source;
    }

    /// <summary>A vector style, named by id and modification stamp.</summary>
    [Serializable]
    public class Style
    {
        public string Id;
        public string Modified;
    }

    /// <summary>
    /// A slippy map laid on the x/z plane of its transform: one tile of the current zoom spans
    /// <see cref="UnityTileSize"/> units, the centre sits at the transform's origin.
    /// </summary>
    public class AbstractMap : MonoBehaviour
    {
        const float UnityTileSize = 100f;

        Vector2d centerLatLon;
        Vector2d centerMercator;
        double unitsPerMercatorMeter = UnityTileSize / Conversions.TileSizeMeters(0);
        readonly ImageryLayer imageLayer = new ImageryLayer();

        /// <summary>World units per ground metre at the map's centre.</summary>
        public float WorldRelativeScale => (float)(unitsPerMercatorMeter / Math.Cos(centerLatLon.x * Math.PI / 180.0));

        public ImageryLayer ImageLayer => imageLayer;

        /// <summary>Centres the map on a latitude/longitude at a zoom level, keeping the other options.</summary>
        public void InitializeWithRetainConfig(Vector2d latLon, int zoom)
        {
            centerLatLon = latLon;
            centerMercator = Conversions.LatLonToMeters(latLon);
            unitsPerMercatorMeter = UnityTileSize / Conversions.TileSizeMeters(zoom);
        }

        /// <summary>World position of a latitude/longitude; with no terrain data the height is always 0.</summary>
        public Vector3 GeoToWorldPosition(Vector2d latitudeLongitude, bool queryHeight = true)
        {
            Vector2d m = Conversions.LatLonToMeters(latitudeLongitude);
            return transform.TransformPoint(new Vector3((float)((m.x - centerMercator.x) * unitsPerMercatorMeter), 0f, (float)((m.y - centerMercator.y) * unitsPerMercatorMeter)));
        }
    }
}
