using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one AR object per marker id, with share types 3 and 4 in handMarkers3D and all others in
/// markers3D.
/// </summary>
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

	private Dictionary<int, ARMarker3DItem> markers3D = new Dictionary<int, ARMarker3DItem>();

	private Dictionary<int, ARMarker3DItem> handMarkers3D = new Dictionary<int, ARMarker3DItem>();

	private int currentARMarker = 1;

	private void Start()
	{
		// Fixed markers are placed before the regular list; both go through AddMarkerObject.
		RemoveHandMarkerObjects();
		CreateARMarkerObjects();
		ARMarkerManager.OnAddARMarker += AddMarkerObject;
		ARMarkerManager.OnRemoveARMarker += RemoveMarker;
		ARMarkerManager.OnSelectARMarker += SelectMarker;
		ARMarkerManager.OnUpdateARMarker += UpdateARMarker;
		ARMarkerManager.OnARPlaceListChange += RemoveHandMarkerObjects;
	}

	private void OnDestroy()
	{
		ARMarkerManager.OnAddARMarker -= AddMarkerObject;
		ARMarkerManager.OnRemoveARMarker -= RemoveMarker;
		ARMarkerManager.OnSelectARMarker -= SelectMarker;
		ARMarkerManager.OnUpdateARMarker -= UpdateARMarker;
		ARMarkerManager.OnARPlaceListChange -= RemoveHandMarkerObjects;
		foreach (ARMarker3DItem item in markers3D.Values)
		{
			if (!(item == null) && !(item.gameObject == null))
			{
				Object.Destroy(item.gameObject);
			}
		}
	}

	private void CreateARMarkerObjects()
	{
		foreach (MarkerData marker in ARMarkerManager.instance.arMarkerList.Values)
		{
			AddMarkerObject(marker);
		}
	}

	private void RemoveHandMarkerObjects()
	{
		// Hand objects are rebuilt wholesale: all destroyed, then recreated from fixedMarkers.
		foreach (ARMarker3DItem item in handMarkers3D.Values)
		{
			Object.Destroy(item.gameObject);
		}
		handMarkers3D.Clear();
		foreach (MarkerData marker in ARMarkerManager.instance.fixedMarkers.Values)
		{
			AddMarkerObject(marker);
		}
	}

	private void UpdateARMarker(MarkerData marker)
	{
		// Only markers3D entries are repositioned; updates for hand markers or unknown ids are
		// ignored.
		if (markers3D.ContainsKey(marker.id))
		{
			// Longitude offsets shrink by cos(latitude): at latitude 60, 0.001 degrees east gives
			// about 182 units, while 0.001 degrees north gives about 364.
			float longitudeScale = Mathf.Cos((float)AppSettings.scene.PlayerLatitude * Mathf.Deg2Rad);
			Vector3 localPosition = new Vector3((float)((marker.longitude - AppSettings.scene.PlayerLongitude) * (double)longitudeScale) * 364173f, (float)AppSettings.markerHeight, (float)(marker.latitude - AppSettings.scene.PlayerLatitude) * 364173f);
			markers3D[marker.id].UpdatePosition(localPosition);
		}
	}

	private void AddMarkerObject(MarkerData marker)
	{
		// A missing prefab is only logged; the Instantiate below still runs.
		if (arMakerPrefab == null)
		{
			Debug.Log(" AddMakerObject 3D " + base.name);
		}
		bool isHandMarker = marker.shareType == 3 || marker.shareType == 4;
		GameObject markerObject;
		// Types 3 and any unlisted type share arMakerPrefab; 4 uses the image prefab, 0 admin, 1
		// ground.
		if (marker.shareType == 3)
		{
			markerObject = Object.Instantiate(arMakerPrefab, ClientARObjectManager.instance.arParent);
		}
		else if (marker.shareType == 4)
		{
			markerObject = Object.Instantiate(arMakerImage, ClientARObjectManager.instance.arParent);
		}
		else if (marker.shareType == 0)
		{
			markerObject = Object.Instantiate(arMakerAdmin, ClientARObjectManager.instance.arParent);
		}
		else if (marker.shareType == 1)
		{
			markerObject = Object.Instantiate(arMakerGround, ClientARObjectManager.instance.arParent);
		}
		else
		{
			markerObject = Object.Instantiate(arMakerPrefab, ClientARObjectManager.instance.arParent);
		}
		float longitudeScale = Mathf.Cos((float)AppSettings.scene.PlayerLatitude * Mathf.Deg2Rad);
		Vector3 localPosition = new Vector3((float)((marker.longitude - AppSettings.scene.PlayerLongitude) * (double)longitudeScale) * 364173f, (float)AppSettings.markerHeight, (float)(marker.latitude - AppSettings.scene.PlayerLatitude) * 364173f);
		markerObject.transform.localPosition = localPosition;
		ARMarker3DItem item = markerObject.GetComponent<ARMarker3DItem>();
		// Image markers show the bare comment and keep the image URL; others show the id in large
		// rich text above the comment.
		if (marker.shareType == 4)
		{
			item.InitializeData(marker.comment);
			item.imageUrl = marker.imageComment;
		}
		else
		{
			item.InitializeData("<size=200>" + marker.id.ToString() + "</size>\n" + marker.comment);
		}
		// Dictionary.Add throws when the id is already stored, so each marker may be added only
		// once per dictionary.
		if (isHandMarker)
		{
			handMarkers3D.Add(marker.id, item);
		}
		else
		{
			markers3D.Add(marker.id, item);
		}
	}

	private void RemoveMarker(int key)
	{
		// The indexer throws for an id that is not in markers3D, so only non-hand markers may be
		// removed here.
		Object.Destroy(markers3D[key].gameObject);
		markers3D.Remove(key);
	}

	private void SelectMarker(int id, bool isHandMarker)
	{
		// The previous marker may be in either dictionary, so both are cleared.
		if (markers3D.ContainsKey(currentARMarker))
		{
			markers3D[currentARMarker].SetupSelected(isSelected: false);
		}
		if (handMarkers3D.ContainsKey(currentARMarker))
		{
			handMarkers3D[currentARMarker].SetupSelected(isSelected: false);
		}
		// An id of -1 only deselects and leaves currentARMarker unchanged.
		if (id == -1)
		{
			return;
		}
		// The id must exist in the dictionary picked by isHandMarker, or the indexer throws.
		if (isHandMarker)
		{
			handMarkers3D[id].SetupSelected(isSelected: true);
		}
		else
		{
			markers3D[id].SetupSelected(isSelected: true);
		}
		currentARMarker = id;
	}
}
