/*
 * Builds a grid of plane tiles around a building's footprint, with one cell of border on every
 * side, plus an optional attack-range disc and three arrow sets. Setup must run first: it stores
 * the size, replaces any earlier disc and creates the tiles that SetActive, SetAllColors and
 * SetColor index. SetActive shows or hides the tiles, moves them between the SelectedBuilding and
 * PlaceIndicator layers and toggles one arrow set. ActivateAttackRange switches the disc's
 * material between the current and other materials.
 */
namespace LightForce
{
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  public class PlaceIndicator : MonoBehaviour
  {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Material NotPlaceableMaterial;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Material PlaceableMaterial;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Material CurrentAttackRange;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Material OtherAttackRange;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform PlanePrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AttackRangePrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] Arrows;

    private GameObject attackRange;
    private AbstractBuilding building;
    private Transform[,] planes;

    /// <summary>
    /// Footprint in cells as x by z, without the border ring.
    /// </summary>
    private Vector2 size;

    public Transform GetBuilding()
    {
      return this.building.transform;
    }

    public void SetActive(bool set, bool activateArrows)
    {
      // Bounds of size + 2 cover the footprint plus the border ring.
      for (int i = 0; i < this.size.x + 2; i++)
      {
        for (int j = 0; j < this.size.y + 2; j++)
        {
          this.planes[i, j].GetComponent<MeshRenderer>().enabled = set;
          if (set)
          {
            this.planes[i, j].gameObject.layer = LayerMask.NameToLayer("SelectedBuilding");
          }
          else
          {
            this.planes[i, j].gameObject.layer = LayerMask.NameToLayer("PlaceIndicator");
          }
        }
      }

      // The arrow set is chosen by width: below 3 uses index 0, 3 and 4 use index 1, and 5 or more
      // use index 2. Only the chosen set is changed.
      if (this.size.x < 3)
      {
        this.Arrows[0].SetActive(activateArrows);
      }
      else if (this.size.x > 2 && this.size.x < 5)
      {
        this.Arrows[1].SetActive(activateArrows);
      }
      else
      {
        this.Arrows[2].SetActive(activateArrows);
      }

      if (this.attackRange != null)
      {
        this.attackRange.SetActive(set);
      }
    }

    public void SetAllColors(bool placeable)
    {
      for (int i = 0; i < this.size.x + 2; i++)
      {
        for (int j = 0; j < this.size.y + 2; j++)
        {
          this.SetColor(i, j, placeable);
        }
      }
    }

    /// <summary>
    /// posx and posy are tile indexes that include the border, so each runs from 0 to size + 1.
    /// </summary>
    public void SetColor(int posx, int posy, bool placeable)
    {
      if (placeable)
      {
        this.planes[posx, posy].gameObject.GetComponent<Renderer>().material = this.PlaceableMaterial;
        // Placeable tiles are moved to world y 0.03, while Setup placed them at local y 0.05; the
        // other branch does not restore the height.
        this.planes[posx, posy].position = new Vector3(this.planes[posx, posy].position.x, 0.03f, this.planes[posx, posy].position.z);           
      }
      else
      {
        this.planes[posx, posy].gameObject.GetComponent<Renderer>().material = this.NotPlaceableMaterial;
      }     
    }

    public void Setup(Vector3 objectSize, AbstractBuilding relatedBuilding)
    {
      this.size = new Vector2(objectSize.x, objectSize.z);
      this.building = relatedBuilding;
      // Removes the previous disc so repeated Setup calls don't leave several discs.
      if (this.attackRange != null)
      {
        Destroy(this.attackRange);
      }

      if (this.building.Data.Defense.AttackRange > 0)
      {
        this.attackRange = Instantiate(this.AttackRangePrefab, default(Vector3), default(Quaternion)) as GameObject;
        this.attackRange.transform.parent = this.transform;
        // Example: AttackRange 9 scales the disc to (9 + 1) × 0.0129 = 0.129 on x and y.
        this.attackRange.transform.localScale = new Vector3((this.building.Data.Defense.AttackRange + 1) * 0.0129f, (this.building.Data.Defense.AttackRange + 1) * 0.0129f, 1);
        // Set at the footprint centre locally, half the size plus the one cell border on each
        // axis.
        this.attackRange.transform.localPosition = new Vector3((this.size.x / 2) + 1, 0, (this.size.y / 2) + 1);
        // A 90 degree turn on x lays the disc flat on the ground.
        this.attackRange.transform.localEulerAngles = new Vector3(90, 0, 0);
        this.attackRange.name = "AttackRange";
        this.attackRange.GetComponent<MeshRenderer>().material = this.CurrentAttackRange;
      }

      this.planes = new Transform[(int)objectSize.x + 2, (int)objectSize.z + 2];
      for (int i = 0; i < this.size.x + 2; i++)
      {
        for (int j = 0; j < this.size.y + 2; j++)
        {
          this.planes[i, j] = Instantiate<Transform>(this.PlanePrefab);
          this.planes[i, j].parent = this.transform;
          // Each tile is centred in its cell, so tile (0,0) sits at local (0.5, 0.05, 0.5) and the
          // footprint itself starts at local 1.
          this.planes[i, j].localPosition = new Vector3(i + 0.5f, 0.05f, j + 0.5f);
          this.planes[i, j].name = "Plane_" + i + "_" + j;
        }
      }

      // Every arrow stays hidden until SetActive enables the set for this size.
      for (int i = 0; i < this.Arrows.Length; i++)
      {
        this.Arrows[i].SetActive(false);
      }
    }

    /// <summary>
    /// Does nothing for buildings that got no disc in Setup.
    /// </summary>
    public void ActivateAttackRange(bool set, bool isCurrent)
    {
      if (this.attackRange != null)
      {
        this.attackRange.SetActive(set);
        if (isCurrent)
        {
          this.attackRange.GetComponent<MeshRenderer>().material = this.CurrentAttackRange;
        }
        else
        {
          this.attackRange.GetComponent<MeshRenderer>().material = this.OtherAttackRange;
        }
      }
    }
  }
}
