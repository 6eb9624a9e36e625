/*
 * Reveals AnimationUnits one at a time. ActivateAnimation hides every unit, rewinds the object's
 * TweenPosition, resets the timer and shows the object. Update then activates the next unit each
 * time more than ActivationTime seconds have passed, until all units are shown. OnFinished resets
 * the same state but leaves the object's active state alone.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject[] AnimationUnits;

	private int index;

	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public float ActivationTime = 0.07f;

	/// <summary>
	/// This starts above the default ActivationTime of 0.07, so after a reset the first unit
	/// appears on the first frame.
	/// </summary>
	private float time = 0.1f;

	public void ActivateAnimation()
	{
		for (int icount = 0; icount < this.AnimationUnits.Length; icount++)
		{
			this.AnimationUnits[icount].SetActive(false);
		}
		base.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
		this.time = 0.1f;
		this.index = 0;
		base.gameObject.SetActive(true);
	}

	public void DeactivateAnimation()
	{
		base.gameObject.SetActive(false);
	}

	public void OnFinished()
	{
		for (int icount = 0; icount < this.AnimationUnits.Length; icount++)
		{
			this.AnimationUnits[icount].SetActive(false);
		}
		base.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
		this.time = 0.1f;
		this.index = 0;
	}

	private void ActivateAnimationUnit()
	{
		for (int icount = 0; icount < this.AnimationUnits.Length; icount++)
		{
			this.AnimationUnits[this.index].SetActive(true);
		}
	}

	private void Update()
	{
		// Counting stops once index passes the last unit, which keeps ActivateAnimationUnit inside
		// the array.
		if (this.index < this.AnimationUnits.Length)
		{
			this.time += Time.deltaTime;
			// With ActivationTime 0.07 and five units, the first unit appears at once and each of
			// the rest after a further 0.07 s or more, so all five are visible after about 0.28 s
			// plus frame rounding.
			if (this.time > this.ActivationTime)
			{
				this.ActivateAnimationUnit();
				this.index++;
				this.time = 0f;
			}
		}
	}
}
