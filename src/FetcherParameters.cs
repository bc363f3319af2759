/*
 * Request types for the fetchers: a base that carries tile id, source URL and tile, with image,
 * terrain and vector variants adding options.
 */
using Mapbox.Map;
using Mapbox.Unity.MeshGeneration.Data;
using Mapbox.Unity.Map;

public class TileFetchRequest
{
	public CanonicalTileId TileId;
	public string SourceUrl;
	public UnityTile Tile;
}

public class ImageFetchRequest : TileFetchRequest
{
	public bool HighResolution = true;
}

public class TerrainFetchRequest : TileFetchRequest
{
}

public class VectorFetchRequest : TileFetchRequest
{
	public bool UseStyle = false;
	public Style Style;
}
