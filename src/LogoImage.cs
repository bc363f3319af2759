/*
 * Puts GameStateManager's logo texture on this object's RawImage when awake, or hides the object
 * if there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoImage : MonoBehaviour
{
    void Awake()
    {
        if (GameStateManager.instace.logoTexture != null)
        {
            GetComponent<RawImage>().texture = GameStateManager.instace.logoTexture;   
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
