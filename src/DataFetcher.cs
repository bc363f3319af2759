/*
 * Abstract asset base for tile fetchers: OnEnable caches the shared MapboxAccess instance, which
 * subclasses pass to tiles in Fetch.
 */
using Mapbox.Unity;
using Mapbox.Unity.Map;
using Mapbox.Unity.MeshGeneration.Data;
using UnityEngine;
using Mapbox.Map;
using Mapbox.Unity.MeshGeneration.Factories;

public abstract class DataFetcher : ScriptableObject
{
	protected MapboxAccess _fileSource;

	public abstract void Fetch(TileFetchRequest parameters);

	public void OnEnable()
	{
		_fileSource = MapboxAccess.Instance;
	}
}
