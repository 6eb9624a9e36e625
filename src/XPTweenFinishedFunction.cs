/*
 * Registers FightEndWindow.SP.ResetAnimations to run when this object's TweenScale finishes.
 */
using UnityEngine;

public class XPTweenFinishedFunction : MonoBehaviour
{
	void Start() 
	{
		this.gameObject.GetComponent<TweenScale>().AddOnFinished(FightEndWindow.SP.ResetAnimations);
	}
}
