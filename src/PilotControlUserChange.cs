/*
 * Drives a toggle button for sharing all commands. It is clickable only for the left seat after
 * takeoff, and a click flips GameManager.shareAllCommands and sends it to the server. Server user
 * changes reset the shown state. The sprite comes from two flags, on/off and selected, which
 * clicks, server events and UI selection set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PilotControlUserChange : MonoBehaviour, ISelectHandler, IDeselectHandler
{
	[SerializeField] Sprite imageOn;
	[SerializeField] Sprite imageOff;
	[SerializeField] Sprite imageOnSelected;
	[SerializeField] Sprite imageOffSelected;
	public bool isOn = true;
	bool isSelected; 
	Image image;

	void Start()
	{
		image = GetComponent<Image>();
		// Starts disabled; it is enabled here if takeoff already happened, otherwise by OnTakeOff
		// for the left seat.
		GetComponent<Button>().interactable = false;
		if (GameManager.iAmLeft && SmartfoxManager.instance.isTakeOff)
			GetComponent<Button>().interactable = true;
		SmartfoxManager.instance.onTakeOff += OnTakeOff;
		SmartfoxManager.onControlPilotChange += OnUserChange;
	}

	private void OnDestroy()
	{
		SmartfoxManager.instance.onTakeOff -= OnTakeOff;
		SmartfoxManager.onControlPilotChange -= OnUserChange;
	}

	void OnTakeOff()
	{
		if (GameManager.iAmLeft)
			GetComponent<Button>().interactable = true;
	}

	public void OnClicked()
	{
		if (GameManager.iAmLeft && SmartfoxManager.instance.isTakeOff)
		{
			SoundManager.instance.PlayButtonClick();
			// isOn follows the flipped shared GameManager flag, so the sprite shows the control state
			// sent even after a server user change.
			GameManager.shareAllCommands = !GameManager.shareAllCommands;
			isOn = GameManager.shareAllCommands;
			SmartfoxManager.instance.SetPilotStatus(GameManager.shareAllCommands);
			ChangeSprite();
		}
	}

	/// <summary>
	/// -1 hides the image, 0 shows it as on, and any other value shows it as off.
	/// </summary>
	void OnUserChange(int a)
	{
		if (a == -1)
			image.enabled = false;
		else
			image.enabled = true;

		if (a == 0)
			isOn = true;
		else
			isOn = false;
		
		ChangeSprite();
	}

	/// <summary>
	/// Four sprites cover the pairs of isOn and isSelected, e.g. on and selected gives
	/// imageOnSelected.
	/// </summary>
	void ChangeSprite()
	{
		if (isSelected)
		{
			if (isOn)
				image.sprite = imageOnSelected;
			else
				image.sprite = imageOffSelected;
		}
		else
		{
			if (isOn)
				image.sprite = imageOn;
			else
				image.sprite = imageOff;
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		isSelected = true;
		ChangeSprite();
	}

	public void OnDeselect(BaseEventData eventData)
	{
		isSelected = false;
		ChangeSprite();
	}
}
