/*
 * Publishes itself as the static Instance and hands PerformenceTest its game object.
 */
using UnityEngine;

public class AvatarBase : MonoBehaviour
{
    public static AvatarBase Instance;
    private void Awake()
    {
        Instance = this;
        PerformenceTest.avatarsBase = gameObject;
    }
}
