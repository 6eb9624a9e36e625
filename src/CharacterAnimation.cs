/*
 * After being enabled or after a ResettTimer call, waits a random 4 to 9 whole seconds and then
 * sets the Animator's "Random" bool. Once the bool is set, the timer stops counting until
 * ResettTimer clears it.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class CharacterAnimation : MonoBehaviour 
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
		// The int overload of Random.Range excludes the upper bound, so the delay is one of 4 to 9
		// seconds.
		this.randomTime = Random.Range(4, 10);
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
