/*
 * Creates one MapDronePath icon for each remote drone that DroneManager announces. Each icon is a
 * child of this object, which also holds its trail dots, and the count of icons already made picks
 * its color.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDronePathManager : MonoBehaviour
{
    [SerializeField]
    GameObject droneIconPrefab;

    Dictionary<int, MapDronePath> droneIconInstances = new Dictionary<int, MapDronePath>();
    // Start is called before the first frame update
    void Start()
    {
        DroneManager.AddRemoteDroneEvent += OnDroneAdd;
    }

    private void OnDestroy()
    {
        DroneManager.AddRemoteDroneEvent -= OnDroneAdd;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnDroneAdd(RemoteDroneData droneData)
    {
        Color color;

        // The first five drones get fixed colors; the sixth and later get a random opaque color.
        var r = droneIconInstances.Count;
        switch (r)
        {
            case 0 :
                color = new Color32(187, 227, 255, 255);
                break;
            case 1:
                color = new Color32(238, 180, 255, 255);
                break;
            case 2:
                color = new Color32(165, 252, 255, 255);
                break;
            case 3:
                color = new Color32(242, 255, 129, 255);
                break;
            case 4:
                color = new Color32(255, 192, 172, 255);
                break;
            default :
                color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
                break;
        }

        // The prefab's own Image is tinted before it is instantiated, so the new icon starts with
        // this color.
        droneIconPrefab.GetComponent<UnityEngine.UI.Image>().color = color;

        var di= Instantiate(droneIconPrefab, transform, false).GetComponent<MapDronePath>();
        di.SetColor(color);
        di.droneData = droneData;
        di.dotParent = transform;
        // Add throws if the same drone id is announced twice.
        droneIconInstances.Add(droneData.id, di);

    }
}
