/*
 * Builds and tracks the AR scene from server messages held in SFS objects. OnCreateARGameObjects
 * instantiates a prefab for each entry under arParent and stores it in allARObjects,
 * OnUpdateGameObject creates or moves missiles kept in enemyWeapons, and OnDestroyGameObject
 * removes either kind by its unique id. Awake sets the static instance and keeps this component
 * across scene loads, so callers reach it through ARObjectManager.instance once Awake has run.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;

public class ARObjectManager : MonoBehaviour
{

    /// <summary>
    /// Both maps are keyed by server ids: enemyWeapons holds missiles and allARObjects the placed
    /// structures.
    /// </summary>
    Dictionary<int, GameObject> enemyWeapons = new Dictionary<int, GameObject>();
    Dictionary<int, GameObject> allARObjects = new Dictionary<int, GameObject>();

    public static ARObjectManager instance;

    [SerializeField]
    Transform arParent;

    [SerializeField]
    GameObject datacenterPrefab;

    [SerializeField]
    GameObject bunkerPrefab;

    [SerializeField]
    GameObject portalPrefab;

    [SerializeField]
    GameObject defensePrefab;

    [SerializeField]
    GameObject missilePrefab;

    [SerializeField]
    Color[] colors;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }





    public void OnCreateARGameObjects(ISFSObject obj)
    {
        ISFSArray objects = obj.GetSFSArray("objects");
        // This reads the first element before the loop, only when the list is not empty.
        if (objects.Size() > 0)
        {
            ISFSObject obj1 = objects.GetSFSObject(0);
            Debug.Log(" sa  " + obj1.GetUtfString("latitude"));
        }
        for (int i = 0; i < objects.Size(); i++)
        {
            ISFSObject install_objects = objects.GetSFSObject(i);
            int id = install_objects.GetInt("objectID");
            // Entries whose objectID is 0 are skipped and create nothing.
            if (id != 0)
            {
                double lat = 0; double lon = 0; double alt = 0;
                // A missing or unparsable rotation leaves rot at 0, so the object keeps its
                // parent's facing.
                double rot = 0; double.TryParse(install_objects.GetUtfString("rotation"), out rot);

                Debug.Log("lat " + lat.ToString() + " lon" + lon.ToString() + " alt" + alt.ToString());
                float x = (float)install_objects.GetDouble("x");
                float y = (float)install_objects.GetDouble("y");
                float z = (float)install_objects.GetDouble("z");

                GameObject newObj;
                // objectID picks the prefab: 4 and any unmatched id give the bunker, 3 the portal
                // and 5 the defense prefab.
                if (id == 4)
                {
                    newObj = Instantiate(bunkerPrefab, arParent, false);
                }
                else if (id == 3)
                {
                    newObj = Instantiate(portalPrefab, arParent, false);
                }
                else if (id == 5)
                {
                    newObj = Instantiate(defensePrefab, arParent, false);
                }
                else
                {
                    newObj = Instantiate(bunkerPrefab, arParent, false);
                }
                newObj.transform.localPosition = new Vector3(x, y, z);
                newObj.transform.localEulerAngles = new Vector3(0, (float)rot, 0);
                // The map key is the entry's "id", not its objectID; Dictionary.Add throws if that
                // id was already added, which stops the rest of the loop.
                allARObjects.Add(install_objects.GetInt("id"), newObj);
            }
        }
    }

    public void OnDestroyGameObject(ISFSObject obj)
    {
        int id = obj.GetInt("uniqueId");
        Debug.Log("remove object " + id.ToString());
        string type = obj.GetUtfString("type");
        if (type == "weapon")
        {
            // The indexer throws KeyNotFoundException when no missile has that id.
            GameObject weaponObj = enemyWeapons[id];
            enemyWeapons.Remove(id);
            Destroy(weaponObj);
        }
        else if (type == "arobject")
        {
            // Structures are only deactivated and stay in allARObjects under their id.
            allARObjects[id].SetActive(false);
        }
    }

    public void OnUpdateGameObject(ISFSObject obj)
    {
        int weaponId = obj.GetInt("uniqueId");
        Debug.Log("update weapon " + weaponId.ToString());
        if (enemyWeapons.ContainsKey(weaponId))
        {
            Vector3 pos = new Vector3((float)obj.GetDouble("x"), (float)obj.GetDouble("y"), (float)obj.GetDouble("z"));
            enemyWeapons[weaponId].transform.localPosition = pos;
        }
        else
        {
            // The first message for an unknown id spawns the missile at the prefab's own local
            // position; x, y and z take effect from the next update.
            GameObject fire = Instantiate(missilePrefab, arParent, false);
            enemyWeapons.Add(weaponId, fire);
        }
    }

    public void OnReceiveHealth(ISFSObject obj)
    {
        int objectId = obj.GetInt("Id");
        int health = obj.GetInt("health");
    }
}
