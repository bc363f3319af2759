/*
 * Builds one 3D object for each AR marker under the shared AR parent and places it by its offset
 * from the game's center coordinates. Start loads the GPS and fixed markers, then subscribes to
 * ARMarkerManager events that add, move, remove and select objects for the rest of the component's
 * life. Markers of type 3 and 4 go in handMarkers3D and are rebuilt whenever the marker list
 * reloads; all other types go in markers3D. OnDestroy unsubscribes and destroys every object
 * either dictionary still holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ARMakerList3DObjects : MonoBehaviour
{
	[SerializeField]
	private GameObject arMakerPrefab;

	[SerializeField]
	private GameObject arMakerGround;

	[SerializeField]
	private GameObject arMakerAdmin;

	[SerializeField]
	private GameObject arMakerImage;

	/// <summary>
	/// Keyed by marker ID; Dictionary.Add in AddMarkerObject throws if the same ID arrives twice
	/// for one dictionary.
	/// </summary>
	private Dictionary<int, ARMarker3DItem> markers3D = new Dictionary<int, ARMarker3DItem>();

	private Dictionary<int, ARMarker3DItem> handMarkers3D = new Dictionary<int, ARMarker3DItem>();

	/// <summary>
	/// ID of the last selected marker, looked up in both dictionaries when the highlight is
	/// cleared.
	/// </summary>
	private int currentARMarker = 1;

	private void Start()
	{
		RemoveHandMarkerObjects();
		CreateARMarkerObjects();
		ARMarkerManager.markerEvent += AddMarkerObject;
		ARMarkerManager.removeMarkerEvent += RemoveMarker;
		ARMarkerManager.selectEvent += SelectMarker;
		ARMarkerManager.markerMovedEvent += UpdateARMarker;
		ARMarkerManager.markerListLoaded += RemoveHandMarkerObjects;
	}

	private void OnDestroy()
	{
		ARMarkerManager.markerEvent -= AddMarkerObject;
		ARMarkerManager.removeMarkerEvent -= RemoveMarker;
		ARMarkerManager.selectEvent -= SelectMarker;
		ARMarkerManager.markerMovedEvent -= UpdateARMarker;
		ARMarkerManager.markerListLoaded -= RemoveHandMarkerObjects;
		// The null checks skip items whose objects are already gone, since Unity's == treats
		// destroyed objects as null.
		foreach (ARMarker3DItem item in markers3D.Values.Concat(handMarkers3D.Values))
		{
			if (!(item == null) && !(item.gameObject == null))
			{
				Object.Destroy(item.gameObject);
			}
		}
	}

	private void CreateARMarkerObjects()
	{
		foreach (MarkerInfo marker in ARMarkerManager.Instance.GetGPSMarkers.Values)
		{
			AddMarkerObject(marker);
		}
	}

	/// <summary>
	/// Destroys all hand marker objects first, then recreates them from fixedMarkers, so a reload
	/// replaces the set instead of adding duplicate keys.
	/// </summary>
	private void RemoveHandMarkerObjects()
	{
		foreach (ARMarker3DItem item in handMarkers3D.Values)
		{
			Object.Destroy(item.gameObject);
		}
		handMarkers3D.Clear();
		foreach (MarkerInfo marker in ARMarkerManager.Instance.fixedMarkers.Values)
		{
			AddMarkerObject(marker);
		}
	}

	private void UpdateARMarker(MarkerInfo marker)
	{
		if (markers3D.ContainsKey(marker.ID))
		{
			// Uses the same mapping as AddMarkerObject: the longitude offset is scaled by the
			// cosine of the center latitude, so at a center latitude of 60° a longitude difference
			// moves half as far as the same latitude difference. Markers not in markers3D,
			// including hand markers, are not moved.
			float longitudeScale = Mathf.Cos((float)GameManager.CenterLatitude * Mathf.Deg2Rad);
			Vector3 localPosition = new Vector3((float)((marker.long_italuge - GameManager.CenterLongitude) * (double)longitudeScale) * 364173f, (float)GameManager.markerHeight, (float)(marker.lat_itatuge - GameManager.CenterLatitude) * 364173f);
			markers3D[marker.ID].TargetChangePosition(localPosition);
		}
	}

	private void AddMarkerObject(MarkerInfo marker)
	{
		if (arMakerPrefab == null)
		{
			Debug.Log(" AddMakerObject 3D " + base.name);
		}
		// Types 3 and 4 go to the hand dictionary; types 0 and 1 get the admin and ground prefabs,
		// and any other type falls back to arMakerPrefab.
		bool isHandMarker = marker.type == 3 || marker.type == 4;
		GameObject markerObject;
		if (marker.type == 3)
		{
			markerObject = Object.Instantiate(arMakerPrefab, ClientARObjectManager.instance.arParent);
		}
		else if (marker.type == 4)
		{
			markerObject = Object.Instantiate(arMakerImage, ClientARObjectManager.instance.arParent);
		}
		else if (marker.type == 0)
		{
			markerObject = Object.Instantiate(arMakerAdmin, ClientARObjectManager.instance.arParent);
		}
		else if (marker.type == 1)
		{
			markerObject = Object.Instantiate(arMakerGround, ClientARObjectManager.instance.arParent);
		}
		else
		{
			markerObject = Object.Instantiate(arMakerPrefab, ClientARObjectManager.instance.arParent);
		}
		float longitudeScale = Mathf.Cos((float)GameManager.CenterLatitude * Mathf.Deg2Rad);
		Vector3 localPosition = new Vector3((float)((marker.long_italuge - GameManager.CenterLongitude) * (double)longitudeScale) * 364173f, (float)GameManager.markerHeight, (float)(marker.lat_itatuge - GameManager.CenterLatitude) * 364173f);
		markerObject.transform.localPosition = localPosition;
		ARMarker3DItem item = markerObject.GetComponent<ARMarker3DItem>();
		// Type 4 shows only the place name and keeps the image URL; other types show the ID in
		// large text above the name.
		if (marker.type == 4)
		{
			item.ChangeDescription(marker.placeName);
			item.imageUrl = marker.image;
		}
		else
		{
			item.ChangeDescription("<size=200>" + marker.ID.ToString() + "</size>\n" + marker.placeName);
		}
		if (isHandMarker)
		{
			handMarkers3D.Add(marker.ID, item);
		}
		else
		{
			markers3D.Add(marker.ID, item);
		}
	}

	/// <summary>
	/// Looks up markers3D only, so the key must belong to a non-hand marker that is present, or the
	/// indexer throws.
	/// </summary>
	private void RemoveMarker(int key)
	{
		Object.Destroy(markers3D[key].gameObject);
		markers3D.Remove(key);
	}

	private void SelectMarker(int id, bool isHandMarker)
	{
		if (markers3D.ContainsKey(currentARMarker))
		{
			markers3D[currentARMarker].SelectMarker(isSelect: false);
		}
		if (handMarkers3D.ContainsKey(currentARMarker))
		{
			handMarkers3D[currentARMarker].SelectMarker(isSelect: false);
		}
		// An ID of -1 only clears the highlight and leaves currentARMarker unchanged.
		if (id == -1)
		{
			return;
		}
		if (isHandMarker)
		{
			handMarkers3D[id].SelectMarker(isSelect: true);
		}
		else
		{
			markers3D[id].SelectMarker(isSelect: true);
		}
		currentARMarker = id;
	}
}
