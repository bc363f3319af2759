/*
 * Awaits Unity Services initialization, then calls OnServicesInit, which calls the empty
 * OnScreenLoad.
 */
using UnityEngine;
using Unity.Services.Core;

public class AnalyticsInit : MonoBehaviour
{
    async void Start()
    {
        await UnityServices.InitializeAsync();
        OnServicesInit();
    }

    void OnServicesInit()
    {
        OnScreenLoad();
    }

    void OnScreenLoad()
    {

    }
}
