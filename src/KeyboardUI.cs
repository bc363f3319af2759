using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only logs clicks; it has no other behaviour.
/// </summary>
public class KeyboardUI : MonoBehaviour
{


    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void OnClicked()
    {
        Debug.Log("item clicked");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
