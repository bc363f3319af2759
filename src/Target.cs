/*
 * Holds a target's effect prefabs, highlight object and flash colours; Start caches the material
 * of targetObject's renderer.
 */
using MissileBehaviours.Triggers;
using UnityEngine;

public class Target : MonoBehaviour
{
    [SerializeField]
    GameObject explosion;
    [SerializeField]
    GameObject hitImapct;

    public GameObject hightlightObject;

     public GameObject targetObject;

    public Color[] colors;
    float m_flashtimer;
    int m_flashindex;
    Material material;

    // Start is called before the first frame update
    void Start()
    {

        // Renderer.material gives this renderer its own material instance, so changes to it affect
        // only this target.
        material = targetObject.GetComponent<Renderer>().material;
    }
    void OnCollisionEnter(Collision collision)
    {
    }
}
