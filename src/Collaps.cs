/*
 * When the object starts, plays the default clip of its Animation component and every particle
 * system in Particles once.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Collaps : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ParticleSystem[] Particles;

    private void Start()
    {
        this.GetComponent<Animation>().Play();

        for (int i = 0; i < this.Particles.Length; i++)
        {
            this.Particles[i].Play();
        }
    }
}
