/*
 * Fetches the room's video stream list when a video publish event arrives and none is stored yet.
 * It keeps the response's info in the static streams, shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class VideoStreamsList : MonoBehaviour
{
    public static JSONObject streams;

    void Start()
	{
        SmartfoxManager.onVideoPublish += OnStreamsDownloaded;
    }

	private void OnDestroy()
	{
        SmartfoxManager.onVideoPublish -= OnStreamsDownloaded;
    }

    void OnStreamsDownloaded()
    {
        if (streams == null)
       	    StartCoroutine(GetMissionContent());
    }
	
	IEnumerator GetMissionContent()
	{
		using (UnityWebRequest request = UnityWebRequest.Get(GameManager.GetApiUrl("VideoStreams", GameManager.GS_room_Id.ToString())))
		{
			yield return request.SendWebRequest();

			// A network or HTTP error, or a success value other than 1, retries after five seconds
			// with a fresh request, without limit.
			if (request.isNetworkError || request.isHttpError)
			{
				 Debug.Log("Error");
				 yield return new WaitForSeconds(5);
				 StartCoroutine(GetMissionContent());
			}
			else
			{
				JSONObject resp = new JSONObject(request.downloadHandler.text);
				int success = (int)resp["success"].n;
				Debug.Log("success " + success.ToString()); 
				if (success == 1)
				{
					streams = resp["info"];
				}
				else
				{
					yield return new WaitForSeconds(5);
					StartCoroutine(GetMissionContent());
				}
			}
		}
	}
}
