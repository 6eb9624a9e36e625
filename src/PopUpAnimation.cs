/*
 * Restarts a window's open animation by rewinding its TweenScale and TweenAlpha and playing both
 * forward. WindowAnimation must carry both components.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class PopUpAnimation : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject WindowAnimation;

	public void StartAnimation()
	{
		this.WindowAnimation.GetComponent<TweenScale>().ResetToBeginning();
		this.WindowAnimation.GetComponent<TweenAlpha>().ResetToBeginning();
		// Both tweens are rewound before either plays, so they start together from their first
		// frame.
		this.WindowAnimation.GetComponent<TweenScale>().PlayForward();
		this.WindowAnimation.GetComponent<TweenAlpha>().PlayForward();
	}
}
