/*
 * Scrolls the renderer's main texture along its y axis by SpeedY each second.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class MoveWater : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float SpeedY;

    private float offsetY = 0.025f;

    private void Update()
    {
        // The offset grows until it passes 1, then drops to 0. With SpeedY 0.5, one cycle takes
        // about two seconds.
        if (this.offsetY <= 1f)
        {
            this.offsetY = this.offsetY + (this.SpeedY * Time.deltaTime);
        }
        else
        {
            this.offsetY = 0f;
        }

        this.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, -this.offsetY);
    }
}
