/*
 * Shows a resource icon for a storage. Init picks a texture for one of the rewarded resources and
 * starts the animator. CollectResource lowers the building controller's storage animation counter,
 * and DestroyPinLabel removes the pin label.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class StorageParticles : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animator Ani;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PinLabel;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public MeshRenderer Resource;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Texture[] Textures;

    public void CollectResource()
    {
        BuildingController.SP.StorageAnimationCounter--;
    }

    public void DestroyPinLabel()
    {
        Destroy(this.PinLabel);
    }

    public void Init(List<ResourceCheck.ResourceCostsData> resourceReward)
    {
        if (resourceReward.Count > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so with three rewards it
            // picks index 0, 1 or 2. That reward's resource value then indexes Textures directly.
            this.Resource.material.mainTexture = this.Textures[(int)resourceReward[Random.Range(0, resourceReward.Count)].Resource];
        }
        else
        {
            this.Resource.material.mainTexture = this.Textures[12];
        }

        this.Ani.SetBool("StartEnd", true);
    }
}
