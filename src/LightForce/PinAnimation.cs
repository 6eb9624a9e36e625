/*
 * Pulses its transform's x and y scale between about 1 and 1.07 at 1/8 unit per second while
 * started, leaving z alone. ActivatePinAnimation(false) freezes the pulse at whatever scale it has
 * reached.
 */
#pragma warning disable 1591

namespace LightForce
{
  using UnityEngine;

  public class PinAnimation: MonoBehaviour
  {
    private bool start;
    private bool increaseSize = true;

    public void ActivatePinAnimation(bool state)
    {
      this.start = state;
    }

    private void Update()
    {
      if (this.start)
      {
        if (this.increaseSize)
        {
          this.transform.localScale = new Vector3(this.transform.localScale.x + (Time.deltaTime / 8), this.transform.localScale.y + (Time.deltaTime / 8), this.transform.localScale.z);
          // Checks run after each step, so the scale can overshoot by one frame; rising from 1.0
          // takes about 0.56 seconds (0.07 × 8).
          if (this.transform.localScale.x >= 1.07)
          {
            this.increaseSize = false;
          }
        }
        else
        {
          this.transform.localScale = new Vector3(this.transform.localScale.x - (Time.deltaTime / 8), this.transform.localScale.y - (Time.deltaTime / 8), this.transform.localScale.z);
          if (this.transform.localScale.x <= 1)
          {
            this.increaseSize = true;
          }
        }
      }
    }
  }
}
