namespace Assets
{
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  /// <summary>
  /// Sector controller
  /// </summary>
  public class SectorController : MonoBehaviour
  {
    /// <summary>
    /// The sector controller instance.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static SectorController SP;
    
     /// <summary>
     /// The bottom left tile.
     /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BottomLeft;

    /// <summary>
    /// The bottom right tile.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BottomRight;

    /// <summary>
    /// The environment objects.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] Environment;

    /// <summary>
    /// The ground mesh.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public MeshRenderer Ground;

    /// <summary>
    /// The main sector textures.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Texture[] MainTextures;

    /// <summary>
    /// The place grid.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PlaceGrid;

    /// <summary>
    /// The secondary sector textures.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Texture[] SecondTextures;

    /// <summary>
    /// The top left tile.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TopLeft;

    /// <summary>
    /// The top right tile.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TopRight;

    /// <summary>
    /// The environment object.
    /// </summary>
    private GameObject environmentObj;

    /// <summary>
    /// Client awake, create the instance and init sector.
    /// </summary>
    private void Awake()
    {
      // SP stays null until this Awake runs. Another script that reads SectorController.SP in its
      // own Awake may see null, depending on Unity's execution order. Only the first instance is
      // kept, so a second sector controller in the scene is never reachable through SP.
      if (SP == null)
      {
        SP = this;
      }
    }
  }
}
