/*
 * Builds a clickable list of places from GameManager.realMissionData["objects"], making one item
 * for each entry whose objectID is non-zero and keying it by that entry's id. Clicking an item
 * asks MapControl to find that id. MapControl's onDronePlayerChangeEvent then moves the selected
 * highlight from the previous item to the new one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlaceList : MonoBehaviour
{
    [SerializeField]
    private Transform placeListParent;
    [SerializeField]
    private GameObject placeListItemPrefab;
  

    Dictionary<int, PlaceListItem> items = new Dictionary<int, PlaceListItem>();

    bool isMappingMap;

    private void Awake()
    {
        isMappingMap = true;
       
    }

    // At the Scene Loaded 
    void Start()
    {
       

        var cities = GameManager.realMissionData["objects"];

        // With no objects the list stays empty and no selection handler is subscribed.
        if (cities == null)
            return;

       for(int i = 0;i < cities.Count ;i++)
        {
            int objectId = (int)cities[i]["objectID"].n;

            int id = (int)cities[i]["id"].n;
            
            // Entries with objectID 0 get no list item and cannot be selected.
            if(objectId != 0)
            {
                string cityName = cities[i]["place_name"].str;

                var item = Instantiate(placeListItemPrefab, placeListParent, false);

                PlaceListItem placeListItem = item.GetComponent<PlaceListItem>();
                
                // Ids must be distinct, since Dictionary.Add throws on a repeated key.
                items.Add(id, placeListItem);

                placeListItem.SetLabels(id.ToString(), cityName);            

                // The lambda captures the loop-local id, so each button passes its own place id.
                item.GetComponent<Button>().onClick.AddListener(() => {
                    MapControl.instance.FindObject(id);
                });
            }
         
        }

        // Subscribed only after the items exist, so selection events find the dictionary filled.
        MapControl.onDronePlayerChangeEvent += OnPlaceSelected;

    }

    private void OnDestroy()
    {
        MapControl.onDronePlayerChangeEvent -= OnPlaceSelected;

    }
    /// <summary>
    /// id must be a key in items; selectedPlace starts at 1, and a previous place that is not a key
    /// is skipped.
    /// </summary>
    public void OnPlaceSelected(int id)
    {
        if (items.TryGetValue(selectedPlace, out var previous)) previous.SetSelected(false);
        items[id].SetSelected(true);
        selectedPlace = id;
    }

    public void HidePanel()
    {
        this.gameObject.SetActive(false); 
   }

   
    int selectedPlace = 1;
    
}
