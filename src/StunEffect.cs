/*
 * Plays a stun effect in three stages. StartAnimation sets the duration and plays the start clip.
 * Update replays the loop clip whenever nothing is playing, and once the time runs out it plays
 * the end clip. After the end clip finishes, the object is destroyed.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class StunEffect : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animation Effect;

    private bool destroy;
    private float stunTime;

    public void StartAnimation(float time)
    {
        this.stunTime = time;
        this.Effect.Play("VFX_Defender_Start");
    }

    private void Update()
    {
        // StartAnimation must run before the first Update; otherwise the time is already zero and
        // the end clip starts at once.
        this.stunTime -= Time.deltaTime;

        if (this.Effect.isPlaying == false)
        {
            if (this.destroy == true)
            {
                Destroy(this.gameObject);
            }
            else
            {
                this.Effect.Play("VFX_Defender_Loop");
            }
        }

        if (this.stunTime <= 0f)
        {
            this.Effect.Play("VFX_Defender_End");
            this.destroy = true;
        }
    }
}
