// Stand-in for the Mapbox Maps SDK for Unity (tile ids, tile data, fetch plumbing, mesh modifiers): own code
// written from the project's callers. Nothing is fetched: a tile request completes at once with an empty tile.
using System;
using System.Collections.Generic;
using Mapbox.Map;
using Mapbox.Unity.MeshGeneration.Data;
using UnityEngine;

namespace Mapbox.Unity
{
    /// <summary>Access to the map service, shared by every fetcher as its file source; it opens no connection.</summary>
    public class MapboxAccess
    {
        public static MapboxAccess Instance { get; } = new MapboxAccess();

        MapboxAccess() { }
    }
}

namespace Mapbox.Map
{
    /// <summary>Tile address: zoom, column, row.</summary>
    public readonly record struct CanonicalTileId(int Z, int X, int Y)
    {
        /// <summary>True when a response for <paramref name="tileIdOfResponse"/> no longer fits the tile, which now shows <paramref name="current"/>.</summary>
        public static bool CheckIfRetired(CanonicalTileId current, CanonicalTileId tileIdOfResponse) => current != tileIdOfResponse;
    }

    /// <summary>Data of one tile. Initialize completes the request at once, without data and without error.</summary>
    public abstract class Tile
    {
        public CanonicalTileId TileId { get; private set; }
        public bool HasError => false;
        public string ExceptionsAsString => string.Empty;

        public void Initialize(Mapbox.Unity.MapboxAccess fileSource, CanonicalTileId tileId, string sourceUrl, Action callback)
        {
            TileId = tileId;
            callback?.Invoke();
        }
    }

    public class RasterTile : Tile { }
    public class RasterTile2x : RasterTile { }
    public class FeaturedRaster : RasterTile { }
    public class FeaturedRaster2x : FeaturedRaster { }
    public class TerrainTile : RasterTile { }
}

namespace Mapbox.VectorTile
{
    public class FeaturedVectorTile : Tile
    {
        public FeaturedVectorTile() { }
        public FeaturedVectorTile(string styleId, string modified) { }
    }
}

namespace Mapbox.Unity.MeshGeneration.Data
{
    /// <summary>One map tile in the scene: its id and the tile data registered on it.</summary>
    public class UnityTile : MonoBehaviour
    {
        readonly List<Tile> tiles = new List<Tile>();

        public CanonicalTileId CanonicalTileId { get; set; }

        public void RegisterRasterTile(RasterTile tile) => tiles.Add(tile);
        public void RegisterVectorTile(Mapbox.VectorTile.FeaturedVectorTile tile) => tiles.Add(tile);
    }
}

namespace Mapbox.Unity.MeshGeneration.Factories
{
    /// <summary>A failed tile fetch.</summary>
    public class TileErrorEventArgs : EventArgs
    {
        public CanonicalTileId TileId { get; }
        public Type TileType { get; }
        public UnityTile Tile { get; }
        public string Exceptions { get; }

        public TileErrorEventArgs(CanonicalTileId tileId, Type tileType, UnityTile tile, string exceptions)
        {
            TileId = tileId;
            TileType = tileType;
            Tile = tile;
            Exceptions = exceptions;
        }
    }
}

namespace Mapbox.Unity.MeshGeneration.Modifiers
{
    /// <summary>A criterion a modifier applies under.</summary>
    public interface ModifierInstance { }

    /// <summary>A mesh modifier that carries a set of criteria.</summary>
    public interface IMeshGeneratorModifier
    {
        HashSet<ModifierInstance> ActiveModifiers { get; set; }
    }

    /// <summary>Base of the modifiers that build a feature's mesh.</summary>
    public class MeshModifier : ScriptableObject
    {
        /// <summary>Resets the modifier before it runs.</summary>
        public virtual void ResetModifiers() { }
    }
}

namespace Mapbox.Json
{
    /// <summary>Holds the namespace: src files import Mapbox.Json but call nothing from it.</summary>
    internal static class NamespaceAnchor { }
}
