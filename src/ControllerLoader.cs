/*
 * Shows a controller model and pointer line for a headset model. Load instantiates the matching
 * prefab under this transform and enables this object's LineRenderer. Clear destroys the model and
 * disables the line.
 */
using UnityEngine;

public class ControllerLoader : MonoBehaviour
{
    [SerializeField]
    GameObject quest2;
    [SerializeField]
    GameObject quest;
    [SerializeField]
    GameObject rift;
    [SerializeField]
    GameObject vive;
    [SerializeField]
    GameObject viveIndex;

    GameObject controller;

    public void Load(HeadsetModel controllerType)
    {
        // Returns early while a model exists, so call Clear before switching models.
        if(controller != null) {
            return;
        }

        // Only ViveIndex and Vive create a model. Other models leave controller null but still
        // enable the line.
        switch(controllerType)
        {
            case HeadsetModel.ViveIndex:
                controller = Instantiate(viveIndex, transform);
                break;
            case HeadsetModel.Vive:
                controller = Instantiate(vive, transform);
                break;
            case HeadsetModel.Rift:
                break;
            case HeadsetModel.QuestRiftS:
                break;
            case HeadsetModel.Quest2:
                break;
            default:
                break;
        }

        GetComponent<LineRenderer>().enabled = true;
    }   

    public void Clear()
    {
        if(controller != null) {
            Destroy(controller);
        }

        GetComponent<LineRenderer>().enabled = false;
        controller = null;
    }
}
