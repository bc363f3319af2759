/*
 * Exposes loading canvas groups and text through Instance, set by the last one to wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingFade : MonoBehaviour
{
    public static LoadingFade Instance; 
    public CanvasGroup loadingGroup3d;
	public CanvasGroup loadingGroup2d;
	public Text loading2dText;

	void Awake()
	{
		Instance = this;
	}
}
