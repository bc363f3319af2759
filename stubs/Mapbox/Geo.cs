// Stand-in for the Mapbox Maps SDK for Unity (geo types and conversions): own code written from the project's
// callers; spherical Web Mercator (EPSG:3857) computed for real.
using System;

namespace Mapbox.Utils
{
    /// <summary>A geo position or a Mercator offset in doubles; as a position x is the latitude and y the longitude.</summary>
    [Serializable]
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}

namespace Mapbox.Unity.Utilities
{
    using Mapbox.Utils;

    /// <summary>Latitude/longitude in degrees to spherical Web Mercator metres (x east, y north).</summary>
    internal static class Conversions
    {
        const double EarthRadius = 6378137.0;
        const double OriginShift = Math.PI * EarthRadius;
        const double MaxLatitude = 85.0511287798066;

        /// <summary>Width in Mercator metres of one tile at a zoom level (the world is 2^zoom tiles wide).</summary>
        public static double TileSizeMeters(double zoom) => 2.0 * OriginShift / Math.Pow(2.0, zoom);

        public static Vector2d LatLonToMeters(Vector2d latLon)
        {
            double lat = Math.Clamp(latLon.x, -MaxLatitude, MaxLatitude);
            double mx = latLon.y * OriginShift / 180.0;
            double my = Math.Log(Math.Tan((90.0 + lat) * Math.PI / 360.0)) * EarthRadius;
            return new Vector2d(mx, my);
        }
    }
}
