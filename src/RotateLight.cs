/*
 * Spins the object about Axis at RotationSpeed degrees per second, scaled by Time.deltaTime so the
 * rate does not depend on frame rate.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class RotateLight : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Vector3 Axis = new Vector3();

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float RotationSpeed;

    private void Update()
    {
        transform.Rotate(Axis, RotationSpeed * Time.deltaTime);
    }
}
