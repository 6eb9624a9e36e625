/*
 * On Start, replays the entry tweens of every tab. Each tab's child TweenAlpha components and its
 * own TweenPosition are rewound and played forward, so all tabs animate in together when this
 * component starts.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class MenuTabs : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject[] AnimationTabs;

	public void Start()
	{
		int i;
		
		for (i = 0; i < this.AnimationTabs.Length; i++)
		{
			TweenAlpha[] tweenAlphaArray = this.AnimationTabs[i].GetComponentsInChildren<TweenAlpha>();
			foreach (TweenAlpha tweenAlpha in tweenAlphaArray)
			{
				tweenAlpha.ResetToBeginning();
				tweenAlpha.PlayForward();
			}
			// Each tab root needs its own TweenPosition, or GetComponent returns null and the call
			// throws.
			this.AnimationTabs[i].GetComponent<TweenPosition>().ResetToBeginning();
			this.AnimationTabs[i].GetComponent<TweenPosition>().PlayForward();
		}
	}
}
