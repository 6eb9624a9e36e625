/*
 * Starts the third skull animation when its object's scale tween finishes.
 */
using UnityEngine;

public class TickTweenFinishedFunction : MonoBehaviour
{
	private void Start()
	{
		this.gameObject.GetComponent<TweenScale>().AddOnFinished(FightEndWindow.SP.Skull3Animation);
	}
}
