/*
 * Drives the microphone button's sprite and interactability from GameManager's voice flags. The
 * static OnClickUpdateMicState event is raised by a click here or by SendUpdateMicStateEvent from
 * elsewhere, and it makes every live UIMic refresh. Each refresh picks the selected or plain
 * sprite for the current isVoiceOn value and enables the button only when canSpeak is set.
 * Selection events switch between sprite sets without changing the voice state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMic : MonoBehaviour, ISelectHandler, IDeselectHandler
{
	[SerializeField]
	private GameObject disableObject;

	[SerializeField]
	private Sprite micOnSprite;
	[SerializeField]
	private Sprite micOffSprite;
	[SerializeField]
	private Sprite micOnSelectedSprite;
	[SerializeField]
	private Sprite micOffSelectedSprite;

	private Image image;

	/// <summary>
	/// The empty default delegate lets the event be raised with no subscribers and no null check.
	/// </summary>
	public static event System.Action OnClickUpdateMicState = delegate { };

	private bool isSelected = false;

	void Start ()
	{
		image = GetComponent<Image>();
		OnClickUpdateMicState += UpdateMicState;
		OnUpdateMicSprite();

        // At start, public observers and observers without speaking rights get a disabled button,
        // while later refreshes check canSpeak alone.
        if ((GameManager.isObserver && !GameManager.canSpeak) || GameManager.playerType == CrewRole.PUBLIC_OBSERVER)
        {
			GetComponent<Button>().interactable = false;
			if ( disableObject != null )
				disableObject.SetActive ( true );
		}
	}

	private void OnDestroy()
	{
		OnClickUpdateMicState -= UpdateMicState;
	}

	public static void SendUpdateMicStateEvent()
	{
		OnClickUpdateMicState();
	}

	public void OnMicButtonCliecked()
	{
		// The shared flag is toggled first, so every subscriber, this one included, redraws with
		// the new value.
		GameManager.isVoiceOn = !GameManager.isVoiceOn;
		OnClickUpdateMicState();
	}

	public void UpdateMicState()
	{
		if ( isSelected )
			OnUpdateMicSelectedSprite();
		else
			OnUpdateMicSprite();


		if ( !GameManager.canSpeak )
		{
			GetComponent<Button>().interactable = false;
			if ( disableObject != null )
				disableObject.SetActive ( true );
		}
		else
		{
			GetComponent<Button>().interactable = true;
			if ( disableObject != null )
				disableObject.SetActive ( false );
		}
	}

	void OnUpdateMicSprite()
	{
		if ( GameManager.isVoiceOn )
		{
			image.sprite = micOnSprite;
		}
		else {
			image.sprite = micOffSprite;
		}
	}

	void OnUpdateMicSelectedSprite()
	{
		if ( GameManager.isVoiceOn )
		{
			image.sprite = micOnSelectedSprite;
		}
		else
		{
			image.sprite = micOffSelectedSprite;
		}
	}

	public void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
	{
		isSelected = false;
		OnUpdateMicSprite();
	}

	public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
	{
		isSelected = true;
		OnUpdateMicSelectedSprite();
	}
}
