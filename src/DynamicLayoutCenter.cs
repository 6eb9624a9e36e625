/*
 * Lays out widgets in a horizontal row and shifts this object so the row is centred on its first
 * recorded local position. Whichever of OnEnable or Start runs first records that anchor.
 * Reposition rebuilds the row after Elements has been replaced, as UpgradeConfirm does.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class DynamicLayoutCenter : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform[] Elements;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Vector2 Offset = new Vector2();

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public float Space;

	private Vector3 initialPosition;
	private Vector3 startPosition;

	/// <summary>
	/// Ensures that only the first of OnEnable or Start captures initialPosition.
	/// </summary>
	private bool init = true;

	public void Reposition()
	{
		this.RecalculateLayout();
	}

	public void ResettPosition()
	{
		// startPosition is the zero vector, so this moves the object to the origin, and later
		// layouts centre around the origin as well.
		this.initialPosition = this.startPosition;
		this.transform.localPosition = this.initialPosition;
	}

	private void OnEnable()
	{
		if (this.init)
		{
			this.init = false;
			this.startPosition = new Vector3();
			this.initialPosition = this.transform.localPosition;
		}
	}

	private void RecalculateLayout()
	{
		if (this.Elements.Length > 0)
		{
			float startPos = 0;

			for (int i = 0; i < this.Elements.Length; i++)
			{
				this.Elements[i].localPosition = new Vector3(startPos, this.Elements[i].localPosition.y, this.Elements[i].localPosition.z);

				// Space is added after every element, including the last one. For example, two
				// widgets of width 100 with Space 10 give startPos 220, and the row shifts left by
				// 110.
				if (this.Elements.Length > 1)
				{
					startPos += this.Elements[i].GetComponent<UIWidget>().width + this.Space;
				}
				else
                {
                    startPos += this.Elements[i].GetComponent<UIWidget>().width;
                }
			}

			// Only Offset.x is applied. With an empty Elements array the position is left
			// unchanged.
			this.transform.localPosition = new Vector3(this.initialPosition.x - startPos / 2f + this.Offset.x, this.initialPosition.y, this.initialPosition.z);
		}
	}

	private void Start()
	{
		if (this.init)
		{
			this.init = false;
			this.initialPosition = this.transform.localPosition;
			this.startPosition = new Vector3();
		}

		this.RecalculateLayout();
	}
}
