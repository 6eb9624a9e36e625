/*
 * Extends NGUI's UIButton so that holding it fires OnPressEvents once on press and then repeatedly
 * while it is held. OnPress starts or stops a timer. Update fires the events each time the timer
 * reaches the repeat interval, which starts at TimeUntilSecondEvent and is divided by
 * TimeReduction after each repeat, down to TimeMin.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButtonPressed : UIButton 
{
	private float repeatInterval;
	/// <summary>
	/// A negative value means the button is not being held.
	/// </summary>
	private float pressTimer = -1;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public float TimeMin = 0f;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public float TimeReduction = 0f;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public float TimeUntilSecondEvent = 0f;
	
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public List<EventDelegate> OnPressEvents = new List<EventDelegate>();
	
	protected override void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			base.OnPress(isPressed);
			// A press that arrives while the timer is already running falls to the else branch and
			// stops the repeats.
			if (isPressed && pressTimer < 0f)
			{
				pressTimer = 0f;
				repeatInterval = TimeUntilSecondEvent;
				UIButton.current = this;
				EventDelegate.Execute(OnPressEvents);
			}
			else
			{
				pressTimer = -1;
				UIButton.current = null;
			}
		}
		else
		{
			pressTimer = -1;
		}
	}

	private void Update()
	{
		if(pressTimer >= 0f)
		{
			pressTimer += Time.deltaTime;
			if (pressTimer >= repeatInterval)
			{
				// A TimeReduction of zero keeps the interval fixed and avoids dividing by zero.
				// Worked case with 0.5, 2 and 0.1: the repeats come after 0.5, 0.25, 0.125, then
				// every 0.1 seconds.
				if (Mathf.Abs(TimeReduction) > 0f)
				{
					if (repeatInterval > TimeMin)
					{
						repeatInterval /= TimeReduction;
						if (repeatInterval < TimeMin)
						{
							repeatInterval = TimeMin;
						}
					}
				}
				// Resets the timer to zero instead of subtracting the interval, so any overshoot
				// within a frame is dropped.
				pressTimer = 0f;
				EventDelegate.Execute(OnPressEvents);
				Debug.Log("execute");
			}
		}
	}
}
