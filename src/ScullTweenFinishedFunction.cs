/*
 * Registers ScullXpAmountAnimation on its object's scale tween; FightEndWindow.SP must already be
 * set.
 */
using UnityEngine;

public class ScullTweenFinishedFunction : MonoBehaviour
{
	private void Start()
	{
		this.gameObject.GetComponent<TweenScale>().AddOnFinished(FightEndWindow.SP.ScullXpAmountAnimation);
	}
}
