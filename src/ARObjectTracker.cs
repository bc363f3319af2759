/*
 * Keeps a per-object record of AR objects by listening to two static ARObject events: creation
 * stores each object's health under its objectID, and destruction appends the id to a list. The
 * constructor attaches both handlers and the finalizer detaches them. Setting State raises a
 * static event shared by every tracker instance.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class ARObjectTracker
{
    private int state;
    public int State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            // OnStateChanged starts with a no-op handler, so this Invoke has a target even when no
            // subscriber is attached.
            OnStateChanged.Invoke();
        }
    }

    public float factor1 = 1f;
    public float factor2 = 1f;
    public float factor3 = 1f;
    public float factor4 = 1f;
    public Dictionary<int, int> objectHealth = new Dictionary<int, int>();
    public ISFSArray objectArray = new SFSArray();
    public List<int> objectIds = new List<int>();

    public static event Action OnStateChanged = () => { };

    public ARObjectTracker()
    {
        ARObject.OnARObjectDestroyed += OnObjectId;
        ARObject.OnARObjectCreated += OnObjectHealthChanged;
    }

    ~ARObjectTracker()
    {
        ARObject.OnARObjectDestroyed -= OnObjectId;
        ARObject.OnARObjectCreated -= OnObjectHealthChanged;
    }

    void OnObjectId(int id)
    {
        objectIds.Add(id);
    }

    void OnObjectHealthChanged(ARObject arObject)
    {
        // A repeated objectID overwrites the stored health instead of adding it, because
        // Dictionary.Add throws on a duplicate key.
        if (objectHealth.ContainsKey(arObject.objectID))
        {
            objectHealth[arObject.objectID] = arObject.health;
            return;
        }
        objectHealth.Add(arObject.objectID, arObject.health);
    }

    public void CreateObjectData(int id, string name)
    {
        SFSObject data = new SFSObject();
        data.PutInt("id", id);
        data.PutUtfString("name", name);
    }
}
