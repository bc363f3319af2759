/*
 * Drives a networked pilot avatar from received motion data. SetPlayerParameters unpacks one
 * update into head and body rotations, hand poses and controller models, emissive strength, the
 * action line and, optionally, the position. Each update captures the current pose as a start and
 * sets a new target. Update then blends the head, the body and the tracked hands toward those
 * targets over a quarter second. Controller models are created at most once per hand, chosen by
 * headset type and parented to the hand bones.
 */
using UnityEngine;
// Hands , shoulders and head is controlled this script
public class CustomAvatar : MonoBehaviour
{
	// the seperate bones
	public Transform headBoneTrans;
	public Transform rightHand;
	public Transform leftHand;
    // The model of the pilots starts from model
    public GameObject model;
    // body and head
    public Quaternion headVector;
    /// <summary>
    /// Start rotations are captured when an update arrives, so each blend begins from wherever the
    /// bones are at that moment.
    /// </summary>
    Quaternion headVectorSmoothStart;
    public Quaternion bodyRotation;
    Quaternion rotationSmoothStart;

    Vector3 fromRightHandPos;
    Vector3 toRightHandPos;
    Vector3 smoothedRightHandPos = Vector3.zero;
    Quaternion fromRightHandRot;
    Quaternion toRightHandRot;
    Quaternion smoothedRightHandRot = Quaternion.identity;

    Vector3 fromLefttHandPos;
    Vector3 toLeftHandPos;
    Vector3 smoothedLeftHandPos = Vector3.zero;
    Quaternion fromLeftHandRot;
    Quaternion toLeftHandRot;
    Quaternion smoothedLeftHandRot = Quaternion.identity;

    /// <summary>
    /// Bit 1 marks the right hand as tracked and bit 2 the left, as set by the last
    /// HandsConfiguration call; only marked hands are blended.
    /// </summary>
    int  trackedBits;
    /// <summary>
    /// Starts at 2 so that no blending runs until the first update resets it to 0.
    /// </summary>
    float currAvatarSmoothValue = 2;


    EmissiveControl emissiveControl;

	/// <summary>
	/// When true, HandsConfiguration returns at once, so no controller models appear and no hand
	/// targets are set.
	/// </summary>
	public bool diableControllers = false;
    public GameObject leftQuestRiftSPrefab;
    public GameObject rightQuestRiftSPrefab;
   
    public GameObject leftQuest2Prefab;
    public GameObject rightQuest2Prefab;

    public GameObject leftRiftPrefab;
	public GameObject rightRiftPrefab;

	public GameObject leftVivePrefab;
	public GameObject rightVivePrefab;
	public GameObject leftViveIndexPrefab;
	public GameObject rightViveIndexPrefab;
	GameObject leftDevice;
	GameObject rightDevice;
	bool deviceLoaded;

    // Line Renderers to show the informtion controls to the pilots
	public GameObject leftLine;
	public GameObject rightLine;
	LineRenderer leftLinerenderer;
	LineRenderer rightLineRenderer;

	void Awake()
	{
        // leftLine and rightLine must be assigned before Awake, because their LineRenderers are
        // fetched here.
        emissiveControl = GetComponentInChildren <EmissiveControl>();
        leftLinerenderer = leftLine.GetComponent<LineRenderer> ();
		rightLineRenderer = rightLine.GetComponent<LineRenderer> ();
    }

    void Update()
    {
        // smoothing the rotation of bones to reduce visual displacement
        if (currAvatarSmoothValue < 1)
        {
            // The factor rises by 4 per second, so a blend lasts 0.25 s. Lerp clamps its factor,
            // so the frame that pushes it past 1 (for example 0.98 to 1.03) lands exactly on the
            // target, and later frames skip this block.
            currAvatarSmoothValue += Time.deltaTime * 4.0f;

            headBoneTrans.localRotation = Quaternion.Lerp(headVectorSmoothStart, headVector, currAvatarSmoothValue);
            model.transform.localRotation = Quaternion.Lerp(rotationSmoothStart, bodyRotation, currAvatarSmoothValue);
			if((trackedBits & 1) != 0)
			{
                // Position starts from the last smoothed value, which is Vector3.zero before the
                // first blend, while rotation starts from the bone's current rotation.
                smoothedRightHandPos = Vector3.Lerp(fromRightHandPos, toRightHandPos, currAvatarSmoothValue);
                Quaternion smoothedRightHandRot = Quaternion.Lerp(fromRightHandRot, toRightHandRot, currAvatarSmoothValue);

                rightHand.localPosition = smoothedRightHandPos;
					rightHand.localRotation = smoothedRightHandRot;
			}
			if((trackedBits & 2) != 0)
			{
                smoothedLeftHandPos = Vector3.Lerp(fromLefttHandPos, toLeftHandPos, currAvatarSmoothValue);
                Quaternion smoothedLeftHandRot = Quaternion.Lerp(fromLeftHandRot, toLeftHandRot, currAvatarSmoothValue);;

                leftHand.localPosition = smoothedLeftHandPos;
					leftHand.localRotation = smoothedLeftHandRot;
			}
        }
    }
    // only rotate head and body, 
    public void UpdatePosRot(Vector3 headOrien)
	{
        // Resetting the factor restarts the head and body blend; HandsConfiguration resets it
        // again within the same update.
        currAvatarSmoothValue = 0;

        // Pitch and roll go to the head bone and yaw to the whole model: headOrien (10, 90, 0)
        // tilts the head by Euler(10, 0, 0) and turns the body by Euler(0, 90, 0).
        headVector = Quaternion.Euler(headOrien.x, 0, headOrien.z);
        headVectorSmoothStart = headBoneTrans.localRotation;

        bodyRotation = Quaternion.Euler(0, headOrien.y, 0);
        rotationSmoothStart = model.transform.localRotation;
	}
    // only emmisive color changa for weapon type changes
    public void UpdateEmissiveColor(float alpha)
    {
        if (emissiveControl == null)
        {
            return;
        }
        // The received alpha is scaled by 6 before it reaches the shader, so 0.5 becomes 3.
        emissiveControl.mat.SetFloat("_Alpha", alpha * 6);
    }
    // add the remotePos when the avatar is shown a position to show inside the plane.Experimental , not used
    public void AddRemotePos(float ax, float ax2)
    {
    }
    // show custom hand controller , decoding the bits , 1 for right 2 for left and 3 for both
    // coniguration of hands are set accoding to the current type of the hands
	public void HandsConfiguration(int trackedConfigurations, HeadsetModel deviceType, int activeLine, 
        Vector3 trigPos, Quaternion trigRot, Vector3 primePos, Quaternion primeRot)
	{
		if (diableControllers)
		{
			return;
		}
		// While deviceLoaded is false, each call activates the tracked hands, creates any missing
		// controller model and sets line visibility.
		if(!deviceLoaded)
		{
			if((trackedConfigurations & 1) != 0)
			{
                rightHand.gameObject.SetActive(true);
				if(rightDevice == null)
				{
					// Quest-style prefabs get a -0.034 offset along local z. A headset model not
					// listed here leaves the device null, so neither a model nor the line is
					// changed.
					switch(deviceType)
					{
					    case HeadsetModel.Rift:
						    rightDevice = Instantiate(rightRiftPrefab, this.rightHand, false);
						    break;
					    case HeadsetModel.QuestRiftS:
                            rightDevice = Instantiate(rightQuestRiftSPrefab, this.rightHand, false);
                            rightDevice.transform.localPosition = new Vector3(0, 0, -0.034f);
                            break;
					    case HeadsetModel.Quest2:
                        case HeadsetModel.Quest3:
                        case HeadsetModel.TouchPro:
                        case HeadsetModel.TouchPlus:
                            rightDevice = Instantiate(rightQuest2Prefab, this.rightHand, false);
						    rightDevice.transform.localPosition = new Vector3 (0, 0, -0.034f);
					    	break;
						case HeadsetModel.Vive:
						    rightDevice = Instantiate(rightVivePrefab, this.rightHand, false);
						    break;
					    case HeadsetModel.ViveIndex:
						    rightDevice = Instantiate(rightViveIndexPrefab, this.rightHand, false);
						    break;
					}
				}
				if(rightDevice != null)
				{
                    // Line index 1 shows the right line and 0 shows the left; any other value
                    // hides each line this call reaches.
                    rightLine.SetActive(activeLine == 1);
                }
            }
			if((trackedConfigurations&2)!=0)
			{
				leftHand.gameObject.SetActive(true);
				if(leftDevice == null)
				{
					switch(deviceType)
					{
					    case HeadsetModel.Rift:
						    leftDevice = Instantiate(leftRiftPrefab, this.leftHand, false);
						    break;
					    case HeadsetModel.QuestRiftS:
						    leftDevice = Instantiate(leftQuestRiftSPrefab, this.leftHand, false);
						    leftDevice.transform.localPosition = new Vector3 (0, 0, -0.034f);
						    break;
					    case HeadsetModel.Quest2:
                        case HeadsetModel.Quest3:
                        case HeadsetModel.TouchPro:
                        case HeadsetModel.TouchPlus:
                            leftDevice = Instantiate(leftQuest2Prefab, this.leftHand, false);
						    leftDevice.transform.localPosition = new Vector3 (0, 0, -0.034f);
						    break;
					    case HeadsetModel.Vive:
						    leftDevice = Instantiate(leftVivePrefab, this.leftHand, false);
						    break;
					    case HeadsetModel.ViveIndex:
						    leftDevice = Instantiate(leftViveIndexPrefab, this.leftHand, false);
						    break;
					}
				}
				if(leftDevice != null)
				{
					leftLine.SetActive(activeLine==0);
				}
			}
		}
        // The new targets become the ends of the next 0.25 s blend: the right hand aims at trigPos
        // and trigRot, and the left at primePos and primeRot. Untracked hands keep their old
        // targets and are not blended.
        currAvatarSmoothValue = 0;
        trackedBits = trackedConfigurations;

		if((trackedConfigurations&1)!=0)
		{
            fromRightHandPos = smoothedRightHandPos;
            toRightHandPos = trigPos;
            fromRightHandRot = rightHand.localRotation;
            toRightHandRot = trigRot;

            rightHand.gameObject.SetActive(true);
		}

		if((trackedConfigurations&2)!=0)
		{
            fromLefttHandPos = smoothedLeftHandPos;
            toLeftHandPos = primePos;
            fromLeftHandRot = leftHand.localRotation;
            toLeftHandRot = primeRot;

            leftHand.gameObject.SetActive(true);
		}
	}
    // set the end points of the action line of the given hand
	public void UpdateActionLine(int hand, Vector3 pos)
	{
		// 1 selects the right hand and any other value the left; the line runs from the hand's
		// world position to pos.
		if (hand == 1) 
		{
			rightLineRenderer.SetPosition (0, rightHand.position);
			rightLineRenderer.SetPosition(1, pos);
		}
		else
		{
			leftLinerenderer.SetPosition (0, leftHand.position);
			leftLinerenderer.SetPosition (1, pos);
		}
	}
    // update the custom avatar according to the received data
	public void SetPlayerParameters(AvatarUpdateData avatarMotionParam, bool setPosition)
	{
		// Head and body targets are set first, then the hands, emissive strength, action line and
		// position. The message's head pose fields feed the right-hand targets and its left pose
		// fields feed the left hand.
		UpdatePosRot(avatarMotionParam.fbRotation);

		HandsConfiguration (avatarMotionParam.settings, avatarMotionParam.avatarMode,
			avatarMotionParam.primeLine, 
            avatarMotionParam.headLocalPosition, avatarMotionParam.headRotation,
			avatarMotionParam.leftLocalPosition, avatarMotionParam.leftRotation);
		UpdateEmissiveColor (avatarMotionParam.alpha);
        AddRemotePos (avatarMotionParam.bodyAngleX , avatarMotionParam.bodyAngleY);
		UpdateActionLine (avatarMotionParam.primeLine, avatarMotionParam.avatarLinePos);
        // ChangePosition sets the root and model local positions directly, with no smoothing.
        if(setPosition)
            ChangePosition(avatarMotionParam.fbPosition, avatarMotionParam.fbCamPos);
    }

    public void ChangePosition(Vector3 pilotPos, Vector3 pilotBodyPos)
    {
        transform.localPosition = pilotPos;
        model.transform.localPosition = pilotBodyPos;
    }
}
