/*
 * Copies GameStateManager's logo string into this TMP text when awake, and hides the object when
 * that string is null or empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LogoText : MonoBehaviour
{
    void Awake()
    {
        if (!string.IsNullOrEmpty(GameStateManager.logoStr))
        {
            GetComponent<TMP_Text>().text = GameStateManager.logoStr;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
