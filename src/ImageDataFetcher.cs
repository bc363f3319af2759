/*
 * Fetches a raster tile for an image request and reports the result through two delegates. It
 * picks a tile class by source and resolution, registers it with the target tile and starts the
 * load. The completion callback drops results for retired tiles, then raises FetchingError or
 * DataRecieved.
 */
using UnityEngine;
using Mapbox.Unity.Map;
using Mapbox.Map;
using Mapbox.VectorTile;
using System;
using Mapbox.Unity.MeshGeneration.Factories;
using Mapbox.Unity.Utilities;
using Mapbox.Unity.MeshGeneration.Data;

public class ImageDataFetcher : DataFetcher
{
	public override void Fetch(TileFetchRequest parameters)
	{
		var args = parameters as ImageFetchRequest;
		if (null == args)
		{
			return;
		}

		RasterTile raster;

		if (args.SourceUrl.StartsWith("mapbox://", StringComparison.Ordinal))
		{
			raster = args.HighResolution ? new RasterTile2x() : new RasterTile();
		}
		else
		{
			raster = args.HighResolution ? new FeaturedRaster2x() : new FeaturedRaster();
		}


		if (null != args.Tile)
		{
			args.Tile.RegisterRasterTile(raster);
		}

		raster.Initialize(_fileSource,
			args.Tile.CanonicalTileId,
			args.SourceUrl,
			() =>
			{
				if (CanonicalTileId.CheckIfRetired(args.Tile.CanonicalTileId, raster.TileId))
				{
					return;
				}
				if (raster.HasError)
				{
					FetchingError(args.Tile,
					raster,
					new TileErrorEventArgs(args.Tile.CanonicalTileId, raster.GetType(), args.Tile, raster.ExceptionsAsString));
				}
				else
				{
					DataRecieved(args.Tile, raster);
				}
			});
	}

	public Action<UnityTile, RasterTile> DataRecieved = delegate { };
	public Action<UnityTile, RasterTile, TileErrorEventArgs> FetchingError = delegate { };
}
