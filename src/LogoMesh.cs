/*
 * Puts GameStateManager's logo texture on this object's MeshRenderer material when awake, or hides
 * the object if no texture is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoMesh : MonoBehaviour
{
    void Awake()
    {
        if (GameStateManager.instace.logoTexture != null)
        {
            GetComponent<MeshRenderer>().material.mainTexture = GameStateManager.instace.logoTexture;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
