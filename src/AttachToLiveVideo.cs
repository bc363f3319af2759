/*
 * Logs an error at start, plus two debug lines when CockpitLoader.webRTCPlayer is set.
 */
using UnityEngine;

public class AttachToLiveVideo : MonoBehaviour {

	void Start () 
	{
        Debug.LogError("AttachToLiveVideo not in use ");
		if (CockpitLoader.webRTCPlayer != null)
		{
			Debug.Log ("AttachToLiveVideo 1");
			Debug.Log ("AttachToLiveVideo 2");
		}
	}
}
