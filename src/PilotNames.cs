/*
 * Keeps the left and right pilot nicknames and avatar images in step with GameManager. Start
 * subscribes to SmartfoxManager's pilot and plane events and fills everything once. The onAddPilot
 * handler refreshes the left side and the onAddPlane handler refreshes the right side, each taking
 * its sprite from the event's textureId. Nicknames are read from GameManager, not from the event's
 * name argument.
 */
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PilotNames : MonoBehaviour
{
	[SerializeField]
	private Sprite[] avatarSprites;

	[SerializeField]
	private TMP_Text leftPilotName;

	[SerializeField]
	private TMP_Text rightPilotName;

	[SerializeField]
	private Image LeftPilotImage;
	[SerializeField]
	private Image rightPilotImage;

	void Start ()
	{
        SmartfoxManager.onAddPilot += OnRacerSpawned;
		SmartfoxManager.onAddPlane += OnRacerLeft;
		UpdatePilotNames();
	}


	void OnDestroy ()
	{
		SmartfoxManager.onAddPilot -= OnRacerSpawned;
		SmartfoxManager.onAddPlane -= OnRacerLeft;
	}

	public void UpdatePilotNames ()
	{
		// The null check on leftPilotName gates all four UI writes.
		if ( leftPilotName != null )
		{
			leftPilotName.text = GameManager.currentPilotNick;
			rightPilotName.text = GameManager.currentPco_pilotNick;
			// avatarLeft and avatarRight index avatarSprites directly, so each must be within its
			// length.
			LeftPilotImage.sprite = avatarSprites[ GameManager.avatarLeft ];
			rightPilotImage.sprite = avatarSprites[ GameManager.avatarRight ];
		}

		// An empty nickname leaves the image in its current active state, because this method only
		// ever shows images.
		if ( GameManager.currentPilotNick != "" )
			LeftPilotImage.gameObject.SetActive ( true );
		if ( GameManager.currentPco_pilotNick != "" )
			rightPilotImage.gameObject.SetActive ( true );
	}

	public void OnRacerSpawned (int id, string name, int textureId, int modelId)
	{
		if ( leftPilotName != null )
		{
			leftPilotName.text = GameManager.currentPilotNick;
        }

		if ( GameManager.currentPilotNick != "" )
		{
			LeftPilotImage.gameObject.SetActive ( true );
			// textureId must be a valid index into avatarSprites.
			LeftPilotImage.sprite = avatarSprites[ textureId ];
		}
		else 
			LeftPilotImage.gameObject.SetActive(false);
	}

	public void OnRacerLeft (int id , string name, int textureId, int modelId)
	{
		if ( leftPilotName != null )
		{
			rightPilotName.text = GameManager.currentPco_pilotNick;
		}

		if ( GameManager.currentPco_pilotNick != "" )
		{
			rightPilotImage.gameObject.SetActive ( true );
			rightPilotImage.sprite = avatarSprites[ textureId ];
		}
		else
			rightPilotImage.gameObject.SetActive(false);
	}
}
