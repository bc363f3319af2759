/*
 * Keeps a set of networked AR objects in sync with the scene. Start subscribes to the
 * ArObjectsHandler and replays any objects already received; ReceiveArObjects then walks the
 * "objects" array, updating ids already in objectMap and starting an ObtainObject coroutine for
 * new ones. ObtainObject waits for a parent that is still loading, resolves the parent transform,
 * and instantiates an Addressable named after the object type, falling back to ObtainPrefab and
 * the inspector prefabs when the load fails. UpdateObject applies the enabled flag, pose, scale
 * and colour each time, and Update keeps followCamTrans on the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

public class CockpitObjectsController : MonoBehaviour
{
    /// <summary>
    /// Parent for objects whose parentId is "HeadCamera"; Update copies the main camera's world
    /// pose onto it every frame, so such children move with the view.
    /// </summary>
    [SerializeField] Transform followCamTrans;

    public GameObject robotPrefab;
    public GameObject robotHandsPrefab;
    public GameObject robotLeftHand;
    public GameObject robotRightHand;
    public GameObject robotLeftWrist;
    public GameObject robotRightWrist;

    public Color choleraColor = Color.blue;
    public Color choleraHandsColor = Color.cyan;
    public Color leftHandColor = Color.yellow;
    public Color rightHandColor = Color.magenta;
    public Color leftWristColor = Color.green;
    public Color rightWristColor = Color.red;

    Network.ArObjectsHandler missions;
    Transform thisCam;

    // map of objs in scene by object id
    Dictionary<string, GameObject> objectMap = new Dictionary<string, GameObject>();
    // the last obtaining coroutine started for each object id
    Dictionary<string, Coroutine> obtaining = new Dictionary<string, Coroutine>();

    // Start is called before the first frame update
    void Start()
    {
        // The handler is fetched once and its ArObjectsChanged event drives all later updates; the
        // null check covers objects that arrived before this component started.
        missions = (Network.ArObjectsHandler)Network.RoomVariableRouter.Instance.GetHandler<Network.ArObjectsHandler>();
        missions.ArObjectsChanged += ReceiveArObjects;
        if(missions.arObjects!=null) {
            ReceiveArObjects();
        }

        thisCam = Camera.main.transform;
    }

    /// <summary>
    /// Loads the "cholera" Addressable and, on success, instantiates it under this transform
    /// without registering it in objectMap or applying any update data.
    /// </summary>
    System.Collections.IEnumerator ChangeColor()
    {
        UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> load = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>("cholera");

        yield return load;

        if (load.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
        {
            Debug.Log("loading address done");

            // create instance
            GameObject g = Instantiate(load.Result, this.transform);
        }
        else
        {
            Debug.Log("loading address failed");
        }
    }

    void ReceiveArObjects()
    {
        // Each entry must carry a string "id". An id whose load is still running gets a second
        // coroutine here, which is why ObtainObject checks objectMap again after its load.
        ISFSArray objects = (missions.arObjects as ISFSObject).GetSFSArray("objects");
        for (int n = 0; n < objects.Count; ++n)
        {
            ISFSObject arObject = objects.GetSFSObject(n);

            string id = arObject.GetUtfString("id");
            if (objectMap.ContainsKey(id))
            {
                UpdateObject(objectMap[id], arObject);
            }
            else
            {
                // Only the latest coroutine per id is kept, so a child waiting on this id waits
                // for the newest attempt.
                obtaining[id] = StartCoroutine(ObtainObject(id, arObject));
            }
        }
    }

    /// <summary>
    /// Creates the object for a new id. The switch only checks objType against the six known names;
    /// the prefab it picks is used only by the ObtainPrefab fallback, while the normal path loads
    /// an Addressable whose key is objType itself.
    /// </summary>
    IEnumerator ObtainObject(string id, ISFSObject arObject)
    {
        string objType = arObject.GetUtfString("object");
        string parentId = arObject.GetUtfString("parentId");

        Transform parent = this.transform;
        // A parent sent earlier (e.g. in the same update) may still be loading: wait until it ends.
        if (!string.IsNullOrEmpty(parentId) && obtaining.ContainsKey(parentId))
        {
            // Yielding a Coroutine suspends this one until that coroutine finishes.
            yield return obtaining[parentId];
        }
        // "HeadCamera" is a reserved parent id for followCamTrans. Any other parent must by now
        // be in objectMap, so parents have to be sent before their children.
        if (!string.IsNullOrEmpty(parentId))
        {
            if (parentId == "HeadCamera")
            {
                parent = followCamTrans;
            }
            else if (objectMap.ContainsKey(parentId))
            {
                parent = objectMap[parentId].transform;
            }
            else
            {
                // skip this cause whoever broadcast did not order things correctly
                yield break;
            }
        }

        GameObject prefab = null;
        switch (objType)
        {
            case "cholera":
                prefab = robotPrefab;
                break;
            case "choleraHands":
                prefab = robotHandsPrefab;
                break;
            case "leftHand":
                prefab = robotLeftHand;
                break;
            case "rightHand":
                prefab = robotRightHand;
                break;
            case "leftWrist":
                prefab = robotLeftWrist;
                break;
            case "rightWrist":
                prefab = robotRightWrist;
                break;
        }
        if (prefab == null)
        {
            Debug.Log("object not defined");
            yield break;
        }

        // leftHand skips Addressables and is instantiated straight from robotLeftHand;
        // ObtainPrefab resolves the parent again on its own.
        if (objType == "leftHand")
        {
            ObtainPrefab(id, arObject);

            yield return new WaitForEndOfFrame();
        }
        else
        {
            UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> load = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(objType);

            yield return load;

            // another load for the same id may have finished while waiting
            if (objectMap.ContainsKey(id))
            {
                UpdateObject(objectMap[id], arObject);
                yield break;
            }

            if (load.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                Debug.Log("loading address done" + objType);

                // create instance
                GameObject g = Instantiate(load.Result, parent);

                // Registering the id sends later updates through UpdateObject and lets children
                // resolve this object as their parent.
                objectMap.Add(id, g);
                UpdateObject(g, arObject);
            }
            else
            {
                Debug.Log("loading address failed" + objType);

                // create the prefab attached to cockpit not in ar
                ObtainPrefab(id, arObject);
            }
        }
    }

    /// <summary>
    /// Synchronous fallback that instantiates the inspector prefab for objType under the resolved
    /// parent. It does not wait for a loading parent, so an unresolved parentId returns with
    /// nothing created.
    /// </summary>
    void ObtainPrefab(string id, ISFSObject arObject)
    {
        string objType = arObject.GetUtfString("object");
        string parentId = arObject.GetUtfString("parentId");

        Transform parent = this.transform;
        if (!string.IsNullOrEmpty(parentId))
        {
            if (parentId == "HeadCamera")
            {
                parent = followCamTrans;
            }
            else if (objectMap.ContainsKey(parentId))
            {
                parent = objectMap[parentId].transform;
            }
            else
            {
                return;
            }
        }

        GameObject prefab = null;
        switch (objType)
        {
            case "cholera":
                prefab = robotPrefab;
                break;
            case "choleraHands":
                prefab = robotHandsPrefab;
                break;
            case "leftHand":
                prefab = robotLeftHand;
                break;
            case "rightHand":
                prefab = robotRightHand;
                break;
            case "leftWrist":
                prefab = robotLeftWrist;
                break;
            case "rightWrist":
                prefab = robotRightWrist;
                break;
        }
        if (prefab == null)
        {
            Debug.Log("object not defined");
            return;
        }

        GameObject g = Instantiate(prefab, parent);

        // Dictionary.Add throws if the id is already present.
        objectMap.Add(id, g);
        UpdateObject(g, arObject);
    }

    /// <summary>
    /// Applies one server record: enabled flag, local position and Euler rotation from
    /// three-element arrays, and a uniform scale, e.g. scale 0.5 gives localScale (0.5, 0.5, 0.5).
    /// </summary>
    void UpdateObject(GameObject obj, ISFSObject arObject)
    {
        float scale = SfsHelpers.GetObjectFloat(arObject, "scale");
        bool enabled = arObject.GetBool("enabled");
        obj.SetActive(enabled);

        ISFSArray position = arObject.GetSFSArray("position");
        obj.transform.localPosition = new Vector3(SfsHelpers.GetFloat(position, 0), SfsHelpers.GetFloat(position, 1), SfsHelpers.GetFloat(position, 2));

        ISFSArray rotation = arObject.GetSFSArray("rotation");
        obj.transform.localEulerAngles = new Vector3(SfsHelpers.GetFloat(rotation, 0), SfsHelpers.GetFloat(rotation, 1), SfsHelpers.GetFloat(rotation, 2));

        obj.transform.localScale = Vector3.one * scale;

        Color col;
        // The string is parsed as an HTML colour such as "#FF0000FF"; the result goes to every
        // component on the object with a SetColor method, and SendMessage's default options log an
        // error if none has one.
        ColorUtility.TryParseHtmlString(arObject.GetUtfString("color"), out col);
        obj.SendMessage("SetColor", col);
    }

    void Update()
    {
        // World pose is copied, not local, so followCamTrans matches the camera whatever its own
        // parent is.
        followCamTrans.rotation = thisCam.rotation;
        followCamTrans.position = thisCam.position;
    }

    // temporary test code
    public void TestObjectsSend()
    {
        // Builds a three-object sample payload in the shape ReceiveArObjects reads and only logs
        // it as JSON; nothing is sent or applied.
        ISFSObject obj = new SFSObject();

        ISFSArray parray = new SFSArray();

        obj.PutSFSArray("objects", parray);
        parray.AddSFSObject(TestConfigObj("object1", "LeftArm", new Vector3(-0.45f, 0.4f, 0), new Vector3(150, 0, 0), leftHandColor));
        parray.AddSFSObject(TestConfigObj("object2", "RightArm", new Vector3(0.45f, 0.4f, 0), new Vector3(150, 0, 0), rightWristColor));
        parray.AddSFSObject(TestConfigObj("object3", "Ultrasonic", new Vector3(0, -1.6f, 0.7f), new Vector3(0, 0, 0), rightWristColor));
        Debug.Log("ar objects  " + (obj as ISFSObject).ToJson());
    }

    /// <summary>
    /// Creates one record with an empty parentId (so it would attach to this transform), colour as
    /// "#RRGGBBAA", position and rotation as three doubles each, scale 1 and enabled true.
    /// </summary>
    ISFSObject TestConfigObj(string id, string type, Vector3 position, Vector3 angles, Color col)
    {
        SFSObject chob = new SFSObject();

        chob.PutUtfString("id", id);
        chob.PutUtfString("object", type);
        chob.PutUtfString("parentId", "");

        string htmlStringRGBA = '#' + ColorUtility.ToHtmlStringRGBA(col);
        Debug.Log("color hex " + htmlStringRGBA);
        chob.PutUtfString("color", htmlStringRGBA);

        ISFSArray pos = new SFSArray();
        pos.AddDouble(position.x);
        pos.AddDouble(position.y);
        pos.AddDouble(position.z);
        chob.PutSFSArray("position", pos);

        ISFSArray rot = new SFSArray();
        rot.AddDouble(angles.x);
        rot.AddDouble(angles.y);
        rot.AddDouble(angles.z);
        chob.PutSFSArray("rotation", rot);

        chob.PutDouble("scale", 1f);

        chob.PutBool("enabled", true);

        return chob;
    }
}
