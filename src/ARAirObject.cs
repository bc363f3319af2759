/*
 * Spins the object about its local up axis at speed degrees per second.
 */
using UnityEngine;

public class ARAirObject : MonoBehaviour
{
    public int speed = 40;

    private void Update()
    {
        transform.Rotate(Vector3.up * Time.deltaTime * speed);
    }
}
