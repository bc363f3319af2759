/*
 * Counts down effectDuration seconds from each enable, then stops the particle system and its
 * children and disables any CFX_Demo_Translate on this object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{

	public float effectDuration = 2.5f;

	private float mDurationTimer;

	void OnEnable()
	{
		mDurationTimer = effectDuration;
	}

	void Update()
	{
		// A timer at zero or below means it has already stopped, so the stop runs once per enable.
		if (mDurationTimer > 0) {
			mDurationTimer -= Time.deltaTime;
			if (mDurationTimer <= 0) {
				GetComponent<ParticleSystem> ().Stop (true);

                CFX_Demo_Translate translate = gameObject.GetComponent<CFX_Demo_Translate>();

                if(translate != null)
                {
                    translate.enabled = false;
                }
            }
		}
	}

}
