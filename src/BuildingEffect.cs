/*
 * Floating resource label. Init picks the icon texture by the resource enum's index into Resources
 * and shows the amount as a negative number, e.g. 25 becomes "-25". Destroy removes the parent
 * object, taking this label with it.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class BuildingEffect : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public TextMesh Amount;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public MeshRenderer ResourceIcon;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Texture[] Resources;

    public void Destroy()
    {
        Destroy(gameObject.transform.parent.gameObject);
    }

    public void Init(int amount, GameResources.RessourceTyp resource)
    {
        ResourceIcon.material.mainTexture = Resources[(int)resource];
        Amount.text = "-" + amount.ToString();
    }
}
