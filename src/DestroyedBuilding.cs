/*
 * Runs the remains of a destroyed building. PlaySound plays a one-shot if the player's sound
 * setting is on. Update follows one of two timelines. Outside the player's own sector, or in a
 * base test, the remains stay, their particles stop after ten seconds and a tutorial step can
 * advance. Otherwise the object is destroyed after two seconds.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class DestroyedBuilding : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ParticleSystem[] Particles;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioClip Sound;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioSource SoundPlayer;

    private float nextStepCounter;
    private float time;

    public void PlaySound()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;

        if (playerData.Settings.SoundVolume == true)
        {
            this.SoundPlayer.priority = 124;
            this.SoundPlayer.PlayOneShot(this.Sound, 1.0f);
        }
    }

    public void StartNextStepCounter()
    {
        // Arms a 1.5 second delay, which Update counts down only while the tutorial is at step -3.
        this.nextStepCounter = 1.5f;
    }

    private void Update()
    {
        if (Sector.SP.CurrentSector.IsOwner == false || Fight.SP.IsBaseTest == true)
        {
            this.time += Time.deltaTime;

            if (this.time > 10f)
            {
                for (int i = 0; i < Particles.Length; i++)
                {
                    Particles[i].Stop();
                }
            }

            Player.PlayerData playerData = Player.SP.CurrentPlayerData;

            if (playerData.Tutorial.IsTutorial == true && nextStepCounter > 0f)
            {
                if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -3)
                {
                    this.nextStepCounter -= Time.deltaTime;

                    // Once the delay reaches zero the counter is no longer above zero, so each
                    // armed delay changes the tutorial step only once.
                    if (this.nextStepCounter <= 0f)
                    {
                        TutorialController.SP.ChangeTutorialStep();
                    }
                }
            }
        }
        else
        {
            this.time += Time.deltaTime;

            if (this.time > 2f)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
