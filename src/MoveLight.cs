/*
 * Moves an object in fixed increments: every TimeNextStep seconds its local position shifts by
 * (MoveX, MoveY, MoveZ), and after Steps shifts it snaps back to the position saved in Start.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class MoveLight : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float MoveX;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float MoveY;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float MoveZ;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int Steps;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float TimeNextStep;

    private Vector3 originalPosition;
    private int step;
    private float time;

    private void Start()
    {
        originalPosition = transform.localPosition;
    }

    private void Update()
    {
        time = time + Time.deltaTime;

        if (time > TimeNextStep)
        {
            transform.localPosition = new Vector3(transform.localPosition.x + MoveX, transform.localPosition.y + MoveY, transform.localPosition.z + MoveZ);

            time = 0f;
            // The last shift and the reset happen in the same frame, so only Steps minus one
            // offsets are seen; with Steps 4 and MoveY 0.5 the object shows +0.5, +1.0 and +1.5
            // before returning.
            step++;
            if (step >= Steps)
            {
                transform.localPosition = originalPosition;
                step = 0;
            }
        }
    }
}
