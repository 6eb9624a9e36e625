/*
 * Blinks a set of light objects. Start switches them all off. Every TimeNextStep seconds Update
 * applies one step of the chosen BlinkType and advances step, wrapping at the list length.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class EnableLights : MonoBehaviour
{
    /// <summary>
    /// OneLight shows only the light at step. AllLights toggles every light together. RunningLight
    /// toggles one light per step, so with three lights all turn on over three steps and off over
    /// the next three.
    /// </summary>
    public enum BlinkType
    {
        OneLight,
        AllLights,
        RunningLight
    }

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public List<GameObject> Lights;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float TimeNextStep;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public BlinkType Type;

    /// <summary>
    /// Index of the light acted on next, used by OneLight and RunningLight.
    /// </summary>
    private int step;
    private float time;

    private void Start()
    {
        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].SetActive(false);
        }
    }

    private void Update()
    {
        time = time + Time.deltaTime;
        if (time > TimeNextStep)
        {
            switch (Type)
            {
                case BlinkType.OneLight:
                    for (int i = 0; i < Lights.Count; i++)
                    {
                        if (step == i)
                        {
                            Lights[i].SetActive(true);
                        }
                        else
                        {
                            Lights[i].SetActive(false);
                        }
                    }

                    break;
                case BlinkType.AllLights:
                    for (int i = 0; i < Lights.Count; i++)
                    {
                        Lights[i].SetActive(!Lights[i].activeSelf);
                    }

                    break;
                case BlinkType.RunningLight:
                    Lights[step].SetActive(!Lights[step].activeSelf);
                    break;
            }

            // Resetting to zero instead of subtracting drops the overshoot, so steps are at least
            // TimeNextStep apart.
            time = 0f;
            step++;
            if (step >= Lights.Count)
            {
                step = 0;
            }
        }
    }
}
