/*
 * Animates a collected item's icon flying to a target transform and destroys the item when it
 * arrives. SetItemeData sets the sprite and target, StartMove makes a short drift, and
 * StartAnimation starts the flight, which begins once the accumulated time reaches 0.2 seconds.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class CollectItem : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Icon;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public TweenScale ScaleAni;

	private bool start = false;

	private Transform target;
	private float time = 0f;
	private Vector3 randomTarget = new Vector3();

	public bool RandomMovement
	{
		get;
		set;
	}

	public void SetItemeData(string icon, Transform target)
	{
		this.Icon.spriteName = icon;
		this.target = target;
		this.start = false;
		this.ScaleAni.enabled = true;
	}

	public void StartAnimation()
	{
		this.start = true;
	}

	public void StartMove()
	{
		this.RandomMovement = true;
		// Drift goal is 0.05 left and 0.1 up from the current world position, with z forced to 0.
		this.randomTarget = new Vector3(this.gameObject.transform.position.x - 0.05f, this.gameObject.transform.position.y + 0.1f, 0f);
	}

	private void Update()
	{
		if (this.start)
		{
			this.time += Time.deltaTime;

			if (this.time >= 0.2f)
			{
				// The step is 0.0007 / deltaTime, so at 60 fps (deltaTime ≈ 0.0167) it is about
				// 0.042 units per frame, and it shrinks as the frame rate drops.
				this.gameObject.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, this.target.position, 0.0007f / Time.deltaTime);

				if (Vector3.Distance(this.gameObject.transform.position, this.target.position) < 0.05f)
				{
					Destroy(this.gameObject);
				}
			}
		}
		else
        {
            // The drift runs only while start is false, so StartAnimation takes over from it.
            if (this.RandomMovement)
            {
                // A maximum step of 1 covers the roughly 0.11 drift distance in a single frame.
                this.gameObject.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, this.randomTarget, 1f);

                if (Vector3.Distance(this.gameObject.transform.position, this.randomTarget) < 0.05f)
                {
                    this.RandomMovement = false;
                }
            }
        }
	}
}
