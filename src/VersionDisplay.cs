using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows the application version in a legacy UI Text on the same object.
/// </summary>
public class VersionDisplay : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Text>().text = Application.version;
    }
}
