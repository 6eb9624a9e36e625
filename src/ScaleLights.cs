/*
 * Animates local scale each frame at ScaleX, ScaleY and ScaleZ units per second. OneScalePhase
 * grows the object and then snaps it back to the scale saved in Start. TwoScalePhase grows and
 * then shrinks it, turning at fixed limits.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ScaleLights : MonoBehaviour
{
    public enum ScaleType
    {
        OneScalePhase,
        TwoScalePhase
    }

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float ScaleX;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float ScaleY;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float ScaleZ;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ScaleType Type;

    /// <summary>
    /// Direction flag for TwoScalePhase; Start sets it so the first phase grows.
    /// </summary>
    private bool getBigger;
    private Vector3 originalScale;
    private int step;
    private float time;

    private void Start()
    {
        originalScale = transform.localScale;
        getBigger = true;
    }

    private void Update()
    {
        switch (Type)
        {
            case ScaleType.OneScalePhase:
                transform.localScale = new Vector3(transform.localScale.x + ScaleX * Time.deltaTime, transform.localScale.y + ScaleY * Time.deltaTime, transform.localScale.z + ScaleZ * Time.deltaTime);

                // The limit is an absolute scale of 1.0 on any axis, not relative to the starting
                // scale; e.g. from 0.5 at ScaleX 0.25 the reset comes after about two seconds.
                if (transform.localScale.x > 1.0f || transform.localScale.y > 1.0f || transform.localScale.z > 1.0f)
                {
                    transform.localScale = originalScale;
                }

                break;
            case ScaleType.TwoScalePhase:
                if (getBigger)
                {
                    transform.localScale = new Vector3(transform.localScale.x + ScaleX * Time.deltaTime, transform.localScale.y + ScaleY * Time.deltaTime, transform.localScale.z + ScaleZ * Time.deltaTime);

                    if (transform.localScale.x > 1.0f || transform.localScale.y > 1.0f || transform.localScale.z > 1.0f)
                    {
                        getBigger = false;
                    }
                }
                else
                {
                    transform.localScale = new Vector3(transform.localScale.x - ScaleX * Time.deltaTime, transform.localScale.y - ScaleY * Time.deltaTime, transform.localScale.z - ScaleZ * Time.deltaTime);

                    // Shrinking ends only when some axis drops below zero, so the object passes
                    // through a zero or negative scale before it grows again.
                    if (transform.localScale.x < 0 || transform.localScale.y < 0 || transform.localScale.z < 0)
                    {
                        getBigger = true;
                    }
                }

                break;
        }
    }
}
