using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Replays each tab's fade and slide from the start. Every tab needs a TweenPosition on its root.
/// </summary>
public class MenuTabs : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject[] AnimationTabs;

	public void Start()
	{
		int amount;
		
		for (amount = 0; amount < this.AnimationTabs.Length; amount++)
		{
			TweenAlpha[] tweenAlphaArray = this.AnimationTabs[amount].GetComponentsInChildren<TweenAlpha>();
			foreach (TweenAlpha tweenAlpha in tweenAlphaArray)
			{
				tweenAlpha.ResetToBeginning();
				tweenAlpha.PlayForward();
			}
			this.AnimationTabs[amount].GetComponent<TweenPosition>().ResetToBeginning();
			this.AnimationTabs[amount].GetComponent<TweenPosition>().PlayForward();
		}
	}
}
