/*
 * At start, shows the tourism map and hides the normal one when GameStateManager.gameMode is "3";
 * otherwise both objects stay as they are.
 */
using UnityEngine;

public class MapTourisimEnable : MonoBehaviour
{
    public GameObject mapNormal;
    public GameObject mapTourisim;

    void Start()
    {
        if (GameStateManager.gameMode == "3")
        {
            mapTourisim.SetActive(true);
            mapNormal.SetActive(false);
        }
    }

    void Update()
    {
       
    }
}
