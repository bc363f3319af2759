/*
 * Loads a terrain tile for a terrain request and reports through DataRecieved or FetchingError.
 * Unlike the image and vector fetchers, it keys the load by the request's TileId and does not
 * register the tile on the UnityTile.
 */
using System;
using UnityEngine;
using Mapbox.Unity.MeshGeneration.Data;
using Mapbox.Unity.Map;
using Mapbox.Map;
using Mapbox.Unity.MeshGeneration.Factories;
using Mapbox.Unity.Utilities;
using Mapbox.Unity;

public class TerrainDataFetcher : DataFetcher
{
	public override void Fetch(TileFetchRequest parameters)
	{
		var args = parameters as TerrainFetchRequest;
		if (null == args)
		{
			return;
		}

		var raster = new TerrainTile();

		raster.Initialize(_fileSource,
			args.TileId,
			args.SourceUrl,
			() =>
			{
				// A completed load is dropped without reporting when CheckIfRetired flags it.
				if (CanonicalTileId.CheckIfRetired(args.Tile.CanonicalTileId, raster.TileId))
				{
					return;
				}
				if (raster.HasError)
				{
					FetchingError(args.Tile,
						raster,
						new TileErrorEventArgs(args.TileId, raster.GetType(), null, raster.ExceptionsAsString));
				}
				else
				{
					DataRecieved(args.Tile, raster);
				}
			});
	}

	public Action<UnityTile, TerrainTile> DataRecieved = delegate { };
	public Action<UnityTile, TerrainTile, TileErrorEventArgs> FetchingError = delegate { };
}
