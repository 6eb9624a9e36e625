using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Upgrade bar.
/// </summary>
public class UpgradeBar : MonoBehaviour
{
	/// <summary>
	/// The AmountGrid.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIGrid AmountGrid;

	/// <summary>
	/// The unit for the bar (e.g. loot, shield).
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ProgressUnit;

	/// <summary>
	/// The icon of the bar.<br />
	/// (Grey if not avaible, green if availible)
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Icon;

	/// <summary>
	/// The Time.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Time;

	/// <summary>
	/// The Value.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Value;

	/// <summary>
	/// The description.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Description;

	List<GameObject> amountUnits = new List<GameObject>();

	/// <summary>
	/// Init the bar.
	/// </summary>
	/// <param name="amount">The amount of the parameter, e.g. shield amount.</param>
	/// <param name="parameterIcon">Parameter icon.</param>
	/// <param name="upgradeAmount">Upgrade amount.</param>
	/// <param name="maxAmount">Max amount.</param>
	/// <param name="nextUpgradeAvailible">If the next upgrade of the building is availible, than set this to <c>true</c>.</param>
	/// <param name="showTime">If the upgrade of the building is running, than set this to <c>true</c>.</param>
	/// <param name="parameterUnit">Parameter unit.</param>
	/// <param name="description">Description.</param>
	public void Init(int amount, string parameterIcon, int upgradeAmount, int maxAmount, bool nextUpgradeAvailible, bool showTime, string parameterUnit, string description)
	{
		this.Icon.spriteName = parameterIcon;
		this.Time.gameObject.SetActive(showTime);

		// Each call adds 30 more segments and never removes the old ones, so Init or
		// MaximumValueParameter should run once per bar.
		for (int i = 0; i < 30; i++)
		{
			GameObject segment = Instantiate(this.ProgressUnit, new Vector3(), new Quaternion()) as GameObject;
			segment.transform.parent = this.AmountGrid.transform;
			segment.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			segment.transform.localPosition = new Vector3(0, 0, 0);
			// Segments are named by index so the grid sorts them in order when it repositions.
			segment.name = "amount_" + this.amountUnits.Count;
			this.amountUnits.Add(segment);
		}

		if (description.Length > 0)
		{
			this.Description.gameObject.SetActive(true);
			this.Description.text = description;
		}
		else
		{
			this.Description.gameObject.SetActive(false);
		}

		// Repositioning is needed because every segment was placed at the local origin.
		this.AmountGrid.GetComponent<UIGrid>().repositionNow = true;

		if (nextUpgradeAvailible)
		{
			if (parameterUnit.Length > 0)
			{
				// [00FF00] and [-] are NGUI colour tags that show the upgrade gain in green. A
				// lower upgradeAmount would show a "+-" value.
				this.Value.text = amount.ToString("n0", Player.SP.Culture_Info) + parameterUnit + " ([00FF00]+" + (upgradeAmount - amount).ToString("n0", Player.SP.Culture_Info) + parameterUnit + "[-])";
			}
			else
			{
				this.Value.text = amount.ToString("n0", Player.SP.Culture_Info) + " ([00FF00]+" + (upgradeAmount - amount).ToString("n0", Player.SP.Culture_Info) + "[-])";
			}

			// A maxAmount of 0 makes these divisions infinite or NaN, which lights every segment
			// or none.
			float actualPercent = (float)amount / (float)maxAmount;
			float newPercent = (float)upgradeAmount / (float)maxAmount;

			for (int i = 0; i < this.amountUnits.Count; i++)
			{
				// Each segment stands for 3% of max, e.g. 50 of 100 is 0.5 / 0.03 = 16.7, which
				// lights segments 0 to 16. Segments past 100% stay inactive because the count is
				// fixed at 30.
				if (i < actualPercent / 0.03f)
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else if (i < newPercent / 0.03f)
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_green";
				}
				else
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}
		}
		else
		{
			this.Value.text = amount.ToString("n0", Player.SP.Culture_Info);

			float actualPercent = (float)amount / (float)maxAmount;

			for (int i = 0; i < this.amountUnits.Count; i++)
			{
				if (i < actualPercent / 0.03f)
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}
		}
	}

	/// <summary>
	/// Shows the values of the parameter as maximum value.
	/// </summary>
	/// <param name="amount">Amount.</param>
	/// <param name="parameterIcon">Parameter icon.</param>
	/// <param name="maxAmount">Max amount.</param>
	/// <param name="description">Description.</param>
	public void MaximumValueParameter(int amount, string parameterIcon, int maxAmount, string description)
	{
		this.Icon.spriteName = parameterIcon;
		this.Time.gameObject.SetActive(false);

		if (description.Length > 0)
		{
			this.Description.gameObject.SetActive(true);
			this.Description.text = description;
		}
		else
		{
			this.Description.gameObject.SetActive(false);
		}

		for (int i = 0; i < 30; i++)
		{
			GameObject segment = Instantiate(this.ProgressUnit, new Vector3(), new Quaternion()) as GameObject;
			segment.transform.parent = this.AmountGrid.transform;
			segment.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			segment.transform.localPosition = new Vector3(0, 0, 0);
			segment.name = "amount_" + this.amountUnits.Count;
			this.amountUnits.Add(segment);
		}

		this.AmountGrid.GetComponent<UIGrid>().repositionNow = true;

		// The value is always given a "per minute" rating label, whatever the parameter is.
		this.Value.text = amount.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("SHOOT_PER_MINUTE");

		float actualPercent = (float)amount / (float)maxAmount;

		// A zero value is bumped to 3% so one segment still shows, in red.
		if (actualPercent == 0)
		{
			actualPercent = 0.03f;
		}

		for (int i = 0; i < this.amountUnits.Count; i++)
		{
			if (i < actualPercent / 0.03f)
			{
				// Colour depends on the whole fraction rather than on each segment: under 30% red,
				// up to 60% yellow, otherwise green.
				if (actualPercent < 0.3f)
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_red";
				}
				else if (actualPercent >= 0.3f && actualPercent < 0.6f)
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_yellow";
				}
				else if (actualPercent >= 0.6f)
				{
					this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_green";
				}
			}
			else
			{
				this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
			}
		}
	}
}
