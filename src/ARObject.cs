/*
 * Keeps the health of a networked AR target and shows it as the emission colour of targetObject's
 * material. SetHealth applies a value locally, while AddHealth changes health, broadcasts the new
 * total to the room as an "ARHealth" public message, raises OnARObjectCreated and records
 * hitTimeStamp. Both go through UpdateMaterialColor, which raises OnARObjectDestroyed and destroys
 * the object once health drops below zero.
 */
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using System;
using UnityEngine;

public class ARObject : MonoBehaviour, gq
{

    public GameObject hightlightObject;
    //for taking damange - score/health
    public GameObject targetObject;

    //initial health
    public int health = 100;

    //drone detects weapon from this distance and fires toward it
    public float detection_distance = 200;

    //time delta between missiles
    [HideInInspector]
    public float fire_rate;

    public static event Action<int> OnARObjectDestroyed = delegate { };

    //material color management
    private Material current_emission;
    public int objectID;
    public static event Action<ARObject> OnARObjectCreated = delegate { };

    // Use this for initialization
    void Start()
    {
        if (targetObject != null)
            current_emission = targetObject.GetComponent<Renderer>().material;
        UpdateMaterialColor();
    }

    public void SetHealth(int health)
    {
        this.health = health;
        UpdateMaterialColor();
    }

    /**
     * Add health to this object
     */
    public virtual void AddHealth(int health)
    {
        this.health += health;

        // The message carries the resulting total rather than the change, so receivers can apply
        // it directly.
        ISFSObject obj = new SFSObject();
        obj.PutInt("health", this.health);
        obj.PutInt("objectID", objectID);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("ARHealth", obj));
        UpdateMaterialColor();
        OnARObjectCreated(this);
        this.hitTimeStamp = Time.time;
    }

    private void UpdateMaterialColor()
    {
        if (this.health < 0)
        {
            OnARObjectDestroyed(this.objectID);
            Destroy(this.gameObject);
            return;
        }

        // Each ten points is one colour step: health 45 gives colors[4], while 100 or more gives
        // level 10 or higher and leaves the colour unchanged.
        int level = this.health / 10;
        if (level < 10 && current_emission != null)
        {
            current_emission.SetColor("_EmissionColor", ClientARObjectManager.instance.colors[level]);
        }
    }

    public float hitTimeStamp;
}
