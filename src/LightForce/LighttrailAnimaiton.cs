/*
 * Scrolls the renderer's main texture vertically by ScrollSpeed per second, but only while some
 * camera sees the renderer.
 */
#pragma warning disable 1591

namespace LightForce
{
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  public class LighttrailAnimaiton: MonoBehaviour
  {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float ScrollSpeed;

    private void Update()
    {
      if (this.GetComponent<Renderer>().GetComponent<Renderer>().isVisible)
      {
        // The offset keeps growing without wrapping; for example, ScrollSpeed 0.5 at 60 fps adds
        // about 0.0083 per frame.
        this.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(this.GetComponent<Renderer>().material.mainTextureOffset.x, this.GetComponent<Renderer>().material.mainTextureOffset.y + (this.ScrollSpeed * Time.deltaTime));
      }
    }
  }
}
