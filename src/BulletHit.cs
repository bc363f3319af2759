using UnityEngine;

public class BulletHit : MonoBehaviour
{
    public Vector3 direction;
    void OnCollisionEnter(Collision collision)
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // Moves 100 units per second along direction; a direction that is not normalised changes
        // the speed.
        this.transform.position += (direction * Time.deltaTime * 100);
    }
}
