/*
 * While active, swaps the tutorial grid's first material between NormalShader and LightShader once
 * per second, making it blink. ChangetAnimationState shows or hides the grid and resets the timer.
 * It also disables the Sides colliders while the blink runs and enables them again when it stops.
 */
#pragma warning disable 1591

namespace LightForce
{
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  public class SwitchShader : MonoBehaviour
  {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public BoxCollider[] Sides;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public MeshRenderer TutorialGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Shader LightShader;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Shader NormalShader;

    private bool startAnimation = false;
    private float time = 0;

    public void ChangetAnimationState(bool state)
    {
      this.startAnimation = state;
      this.time = 0;
      this.TutorialGrid.gameObject.SetActive(state);
      for (int i = 0; i < this.Sides.Length; i++)
      {
        this.Sides[i].enabled = !state;
      }
    }

    private void Update()
    {
      if (this.startAnimation)
      {
        this.time += Time.deltaTime;
        if (this.time >= 1)
        {
          // Resetting to 0 drops any time past one second, so each swap waits at least a full
          // second.
          this.time = 0;
          // Any shader other than NormalShader, including the shader the material started with, is
          // switched to NormalShader.
          if (this.TutorialGrid.materials[0].shader == this.NormalShader)
          {
            this.TutorialGrid.materials[0].shader = this.LightShader;
          }
          else
          {
            this.TutorialGrid.materials[0].shader = this.NormalShader;
          }
        }
      }
    }
  }
}
