using ixdebex_connect.Communication.Models.VR.Config;
using UnityEngine;

/// <summary>
/// Places this object at the latitude/longitude extent of the GameManager map bounds, scaled to local units,
/// and lets M/N spin the sphere.
/// </summary>
public class FixedCamera360 : MonoBehaviour
{
    public Transform spehereTrans;

    // Start is called before the first frame update
    void Start()
    {
        // Longitude degrees shrink by cos(latitude). For example, at latMin 60 the factor is 0.5.
        float rad = Mathf.Cos((float)GameManager.minLatitude * Mathf.Deg2Rad);
        float x = (float)((GameManager.maxLongitude - GameManager.minLongitude) * rad);
        float y = (float)(GameManager.maxLatitude - GameManager.minLatitude);
        // The 364173 factor converts degrees to scene units. Longitude extent maps to x, latitude
        // extent to z.
        transform.localPosition = new Vector3((float)x * 364173, 0f, (float)y * 364173);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.M))
        {
            // Spins at 10 degrees per second while the key is held. M takes priority if both keys
            // are held.
            spehereTrans.Rotate(0, 10 * Time.deltaTime, 0);
        }
        else if (Input.GetKey(KeyCode.N))
        {
            spehereTrans.Rotate(0, -10 * Time.deltaTime, 0);
        }
    }
}
