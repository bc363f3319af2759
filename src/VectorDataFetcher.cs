/*
 * Loads a vector tile for a vector request, optionally bound to a style id and modified stamp. It
 * registers the tile on the target UnityTile and on completion raises FetchingError or
 * DataRecieved unless the tile is flagged as retired.
 */
using UnityEngine;
using Mapbox.Unity.Map;
using Mapbox.Map;
using Mapbox.VectorTile;
using System;
using Mapbox.Unity.MeshGeneration.Factories;
using Mapbox.Unity.Utilities;
using Mapbox.Unity.MeshGeneration.Data;

public class VectorDataFetcher : DataFetcher
{
	public override void Fetch(TileFetchRequest parameters)
	{
		var args = parameters as VectorFetchRequest;
		if (null == args)
		{
			return;
		}

		// When UseStyle is set, Style must be non-null, since its Id and Modified are read here.
		var vectorTile = (args.UseStyle) ? new FeaturedVectorTile(args.Style.Id, args.Style.Modified) : new FeaturedVectorTile();

		args.Tile.RegisterVectorTile(vectorTile);

		vectorTile.Initialize(_fileSource,
		  args.Tile.CanonicalTileId,
		  args.SourceUrl,
		  () =>
		  {
			  // Skips reporting when CheckIfRetired flags the tile's current id against the loaded
			  // id.
			  if (CanonicalTileId.CheckIfRetired(args.Tile.CanonicalTileId, vectorTile.TileId))
			  {
				  return;
			  }
			  if (vectorTile.HasError)
			  {
				  FetchingError(args.Tile,
				  vectorTile,
				  new TileErrorEventArgs(args.Tile.CanonicalTileId, vectorTile.GetType(), args.Tile, vectorTile.ExceptionsAsString));
			  }
			  else
			  {
				  DataRecieved(args.Tile, vectorTile);
			  }
		  });
	}

	public Action<UnityTile, FeaturedVectorTile> DataRecieved = delegate { };
	public Action<UnityTile, FeaturedVectorTile, TileErrorEventArgs> FetchingError = delegate { };
}
