/*
 * In NORMAL XR mode, eases this object toward the negated local offset of the eye transform once
 * that offset passes 0.5 units, and otherwise eases it back to the origin.
 */
using UnityEngine;

public class NegateTracking : MonoBehaviour
{
	public Transform eyeTrabsform;

	Vector3 mTargetPosition = Vector3.zero;
	// Update is called once per frame
	void Update()
	{
		if ( XRManager.xrType == XRType.NORMAL )
		{
			if (eyeTrabsform.localPosition.magnitude > 0.5f)
				mTargetPosition = -eyeTrabsform.localPosition;
			else
				mTargetPosition = Vector3.zero;
			
			transform.localPosition = Vector3.Lerp(transform.localPosition, mTargetPosition, Time.deltaTime);
		}
		
	}

}
