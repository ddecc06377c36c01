/*
 * Makes a physics joint follow an animated limb. It copies the limb's local rotation into the
 * joint's target rotation at an interval read from PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class CopyMotion : MonoBehaviour 
{
	public Transform targetLimb;
	public ConfigurableJoint CJ;
	public bool Mirror;

	private float waitTime;

	void Start()
	{
		//searching joints
		CJ = this.GetComponent<ConfigurableJoint>();
		//launching animation mimicking
		waitTime = PlayerPrefs.GetFloat("ActiveRagdollQuality",0.05f);
		StartCoroutine(CopyAnimMotion());
	}

	public IEnumerator CopyAnimMotion () 
	{
		//changing current joint's target rotation to animation joint's rotation
		if (Mirror == true)
		{
			// Mirrored limbs are driven with the inverse of the source rotation.
			CJ.targetRotation =Quaternion.Inverse(targetLimb.localRotation);
		}
		else
		{
			CJ.targetRotation = targetLimb.localRotation;
		}
		yield return new WaitForSeconds(waitTime);
		// The coroutine restarts itself, so copying repeats every waitTime seconds (0.05 by
		// default).
		StartCoroutine(CopyAnimMotion());
	}
}
