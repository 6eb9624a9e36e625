/*
 * Holds the grid of the loaded sector and builds the data that placement and pathfinding read.
 * InitData sizes SectorArrayData and SectorRect from CurrentSector and marks every cell free. In
 * scene 1 it also sizes the placement grid and the landing sides and picks the HUD. SetPathMap
 * must run after InitData, since it reads SectorArrayData to mark building, wall and obstacle
 * cells and then links each cell to its in-grid neighbors. Both arrays are indexed [x, y], with x
 * below SizeWidth and y below SizeHeight.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;
using LightForce;

public class Sector : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static Sector SP;
	/// <summary>
	/// This must be set before InitData or SetPathMap. Awake resets it to default, whose zero size
	/// yields empty grids.
	/// </summary>
	public Sector.SectorData CurrentSector { get; set; }

	public PathNode[,] PathMap { get; set; }

	public Sector.SectorPositionData[,] SectorArrayData { get; set; }

	public List<Sector.SectorData> SectorOverview { get; set; }

	public Rect SectorRect { get; set; }

	public void InitData()
	{
		// A size of 0 by 0 gives empty arrays and skips both loops.
		this.SectorArrayData = new Sector.SectorPositionData[this.CurrentSector.SizeWidth, this.CurrentSector.SizeHeight];
		this.SectorRect = new Rect(0f, 0f, (float)this.CurrentSector.SizeWidth, (float)this.CurrentSector.SizeHeight);
		// SectorRect's width and height equal SizeWidth and SizeHeight, so these float bounds
		// cover exactly the array's cells.
		for (int i = 0; i < this.SectorRect.width; i++)
		{
			for (int j = 0; j < this.SectorRect.height; j++)
			{
				Sector.SectorPositionData sectorPositionData;
				// An empty id marks a free cell, and SetPathMap leaves such cells notChecked.
				sectorPositionData.BuildingId = string.Empty;
				sectorPositionData.SlotOccupied = false;
				sectorPositionData.BuildingAllowed = true;
				this.SectorArrayData[i, j] = sectorPositionData;
			}
		}
		// Only the scene at build index 1 gets grid sizing and HUD switching, while other scenes
		// stop after the cell reset.
		if (SceneManager.GetActiveScene().buildIndex == 1)
		{
			this.SetPlaceGridsSize();
			MenuController.SP.Hud[(int)MenuController.HUDElelements.placeModeHUD].gameObject.SetActive(false);
			// For a foreign sector or a base test, the unit menu is shown instead of the general
			// HUD, unless the player is visiting a friend, who gets the general HUD like an owner.
			if (!Sector.SP.CurrentSector.IsOwner || Fight.SP.IsBaseTest)
			{
				if (!Player.SP.CurrentPlayerData.PlayerInteraction.IsVisitFriend)
				{
					MenuController.SP.Hud[(int)MenuController.HUDElelements.unitMenu].gameObject.SetActive(true);
					MenuController.SP.Hud[(int)MenuController.HUDElelements.generalHUD].gameObject.SetActive(false);
					// The return skips the two lines below, which would show the general HUD.
					return;
				}
			}
			MenuController.SP.Hud[(int)MenuController.HUDElelements.unitMenu].gameObject.SetActive(false);
			MenuController.SP.Hud[(int)MenuController.HUDElelements.generalHUD].gameObject.SetActive(true);
		}
	}

	public void SetPathMap()
	{
        // A new array is created on each call, so node states and neighbor lists from an earlier
        // map are dropped.
        this.PathMap = new PathNode[this.CurrentSector.SizeWidth, this.CurrentSector.SizeHeight];
		for (int i = 0; i < this.CurrentSector.SizeWidth; i++)
		{
			for (int j = 0; j < this.CurrentSector.SizeHeight; j++)
			{
				this.PathMap[i, j] = new PathNode
				{
					Position = new Vector2((float)i, (float)j),
					DistanceToStart = 0f,
					DistanceToTarget = 0f,
					CompleteDistance = 0f,
					State = PathNodeState.notChecked
				};
				// A cell with an id is classified in this order. An occupied non-wall building
				// becomes building. An occupied wall becomes wall. An occupied obstacle also
				// counts as building. Anything else, such as an unoccupied slot or an id found in
				// neither dictionary, stays notChecked.
				if (this.SectorArrayData[i, j].BuildingId.Length > 0)
				{
					if (this.SectorArrayData[i, j].SlotOccupied && Building.SP.SectorBuildings.ContainsKey(this.SectorArrayData[i, j].BuildingId) && Building.SP.SectorBuildings[this.SectorArrayData[i, j].BuildingId].Type != Building.BuildingTypes.wall)
					{
						this.PathMap[i, j].State = PathNodeState.building;
					}
					else if (this.SectorArrayData[i, j].SlotOccupied && Building.SP.SectorBuildings.ContainsKey(this.SectorArrayData[i, j].BuildingId) && Building.SP.SectorBuildings[this.SectorArrayData[i, j].BuildingId].Type == Building.BuildingTypes.wall)
					{
						this.PathMap[i, j].State = PathNodeState.wall;
					}
					else if (this.SectorArrayData[i, j].SlotOccupied && Obstacle.SP.SectorObstacles.ContainsKey(this.SectorArrayData[i, j].BuildingId))
					{
						this.PathMap[i, j].State = PathNodeState.building;
					}
					else
					{
						this.PathMap[i, j].State = PathNodeState.notChecked;
					}
				}
			}
		}
		// In the second pass, neighbors are listed as the four straight steps first and then the
		// four diagonals, each only if it lies inside the grid. For example, corner (0, 0) of a 3
		// by 3 sector gets (1, 0), (0, 1) and (1, 1), while the center cell gets all eight.
		for (int i = 0; i < this.CurrentSector.SizeWidth; i++)
		{
			for (int j = 0; j < this.CurrentSector.SizeHeight; j++)
			{
				this.PathMap[i, j].Neighebors = new List<Vector2>();
				if ((int)this.PathMap[i, j].Position.x + 1 < this.CurrentSector.SizeWidth)
				{
					this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x + 1), (float)((int)this.PathMap[i, j].Position.y)));
				}
				if ((int)this.PathMap[i, j].Position.y + 1 < this.CurrentSector.SizeHeight)
				{
					this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x), (float)((int)this.PathMap[i, j].Position.y + 1)));
				}
				// The > -1 checks keep x - 1 and y - 1 at zero or above.
				if ((int)this.PathMap[i, j].Position.x - 1 > -1)
				{
					this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x - 1), (float)((int)this.PathMap[i, j].Position.y)));
				}
				if ((int)this.PathMap[i, j].Position.y - 1 > -1)
				{
					this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x), (float)((int)this.PathMap[i, j].Position.y - 1)));
				}
				if ((int)this.PathMap[i, j].Position.x + 1 < this.CurrentSector.SizeWidth)
				{
					if ((int)this.PathMap[i, j].Position.y + 1 < this.CurrentSector.SizeHeight)
					{
						this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x + 1), (float)((int)this.PathMap[i, j].Position.y + 1)));
					}
				}
				if ((int)this.PathMap[i, j].Position.x + 1 < this.CurrentSector.SizeWidth && (int)this.PathMap[i, j].Position.y - 1 > -1)
				{
					this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x + 1), (float)((int)this.PathMap[i, j].Position.y - 1)));
				}
				if ((int)this.PathMap[i, j].Position.x - 1 > -1)
				{
					if ((int)this.PathMap[i, j].Position.y + 1 < this.CurrentSector.SizeHeight)
					{
						this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x - 1), (float)((int)this.PathMap[i, j].Position.y + 1)));
					}
				}
				if ((int)this.PathMap[i, j].Position.x - 1 > -1 && (int)this.PathMap[i, j].Position.y - 1 > -1)
				{
					this.PathMap[i, j].Neighebors.Add(new Vector2((float)((int)this.PathMap[i, j].Position.x - 1), (float)((int)this.PathMap[i, j].Position.y - 1)));
				}
			}
		}
		// This runs after both passes, so the map is fully built when CheckIsReachable is called
		// with an empty string on each non-wall building.
		foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
		{
			if (item.Value.Type != Building.BuildingTypes.wall)
			{
				item.Value.Building.GetComponent<AbstractBuilding>().CheckIsReachable(string.Empty);
			}
		}
	}

	public void SetPlaceGridsSize()
	{
		// For a 40 by 30 sector, the grid scale is (3.6, 1, 2.6), its position is (20, 0, 15) and
		// its texture tiles 36 by 26.
		BuildingController.SP.PlaceGrid.transform.localScale = new Vector3((float)(this.CurrentSector.SizeWidth - 4) / 10f, 1f, (float)(this.CurrentSector.SizeHeight - 4) / 10f);
		BuildingController.SP.PlaceGrid.transform.localPosition = new Vector3((float)this.CurrentSector.SizeWidth / 2f, 0f, (float)this.CurrentSector.SizeHeight / 2f);
		BuildingController.SP.PlaceGrid.GetComponent<MeshRenderer>().materials[0].SetTextureScale("_MainTex", new Vector2((float)(this.CurrentSector.SizeWidth - 4), (float)(this.CurrentSector.SizeHeight - 4)));
		// Sides 0 and 1 sit at x = width - 1 and x = 1, halfway along z. Sides 2 and 3 sit at z =
		// height - 1 and z = 1, halfway along x. With height 30, sides 0 and 1 get a z scale of
		// 7.6 and sides 2 and 3 get 6.6.
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[0].transform.localScale = new Vector3(1f, 0.5f, (float)this.CurrentSector.SizeHeight / 4f + 0.1f);
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[0].transform.localPosition = new Vector3((float)(this.CurrentSector.SizeWidth - 1), 0f, (float)this.CurrentSector.SizeHeight / 2f);
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[1].transform.localScale = new Vector3(1f, 0.5f, (float)this.CurrentSector.SizeHeight / 4f + 0.1f);
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[1].transform.localPosition = new Vector3(1f, 0f, (float)this.CurrentSector.SizeHeight / 2f);
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[2].transform.localScale = new Vector3(1f, 0.5f, (float)this.CurrentSector.SizeHeight / 4f - 0.9f);
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[2].transform.localPosition = new Vector3((float)this.CurrentSector.SizeWidth / 2f, 0f, (float)(this.CurrentSector.SizeHeight - 1));
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[3].transform.localScale = new Vector3(1f, 0.5f, (float)this.CurrentSector.SizeHeight / 4f - 0.9f);
		FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().Sides[3].transform.localPosition = new Vector3((float)this.CurrentSector.SizeWidth / 2f, 0f, 1f);
	}

	/// <summary>
	/// The first instance becomes SP, but every instance resets its own CurrentSector and creates
	/// an empty SectorOverview.
	/// </summary>
	private void Awake()
	{
		if (Sector.SP == null)
		{
			Sector.SP = this;
		}
		this.CurrentSector = default(Sector.SectorData);
		this.SectorOverview = new List<Sector.SectorData>();
	}

	/// <summary>
	/// This holds the state of one grid cell.
	/// </summary>
	public struct SectorPositionData
	{
		public bool BuildingAllowed;
		public string BuildingId;
		public bool SlotOccupied;
		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for an empty id or for any id that is
		/// not in Building.SP.SectorBuildings.
		/// </summary>
		public Building.BuildingData BuildingData
		{
			get
			{
				return Building.SP.SectorBuildings[this.BuildingId];
			}
		}
	}

	public struct SectorData
	{
		public int Environment;
		public string Id;
		public bool IsHome;
		public bool IsOwner;
		public bool IsStep;
		public string MapId;
		public string Name;
		public string OwnerId;
		public string OwnerName;
		public int People;
		public int SizeHeight;
		public int SizeWidth;
	}
}
