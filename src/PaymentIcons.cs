/*
 * After being enabled or after a ResettTimer call, waits a random 1 to 9 whole seconds and then
 * sets the Animator's "Random" bool. The timer then stays idle until ResettTimer clears the bool.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class PaymentIcons : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Animator Animation;

	private float randomTime;

	private float time;

	public void OnEnable()
	{
		this.ResettTimer();
	}

	public void ResettTimer()
	{
		this.time = 0f;
		// The int overload excludes the upper bound, so the delay is one of 1 to 9 seconds.
		this.randomTime = Random.Range(1, 10);
		this.Animation.SetBool("Random", false);
	}
	private void Update()
	{
		if (!this.Animation.GetBool("Random"))
		{
			this.time += Time.deltaTime;
			if (this.time >= this.randomTime)
			{
				this.Animation.SetBool("Random", true);
			}
		}
	}
}
