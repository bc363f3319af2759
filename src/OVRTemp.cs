/*
 * Provides a static headset-present flag and mount and unmount events whose empty default
 * delegates let them be raised without subscribers.
 */
using System;
using UnityEngine;

public class OVRTemp : MonoBehaviour
{
    public static bool isHmdPresent;
    private void Start()
    {
    }

    void Update()
    {
    }

    public static event Action OnHmdMounted = delegate { };

    public static event Action OnHmdUnmounted = delegate { };

}
