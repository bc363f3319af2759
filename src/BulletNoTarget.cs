/*
 * After targetTime seconds (3 by default) it spawns the explosion prefab at its current position
 * and destroys itself.
 */
using UnityEngine;

public class BulletNoTarget : MonoBehaviour
{
    [SerializeField]
    GameObject explosion;

    [SerializeField]
    float targetTime = 3;
    void Start()
    {
        Invoke("DestroyNow", targetTime);
    }

    void DestroyNow()
    {
        Instantiate(explosion, this.transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
