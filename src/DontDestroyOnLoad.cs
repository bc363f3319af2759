using UnityEngine;

/// <summary>
/// Keeps this object alive across scene loads; a copy in a scene that is reloaded will create
/// duplicates.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour 
{
	// Use this for initialization
	void Awake () 
	{
		DontDestroyOnLoad(gameObject);
	}
}
