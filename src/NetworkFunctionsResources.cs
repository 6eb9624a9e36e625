/*
 * Asks the server to empty a building's storage or buy it a production booster, then applies the
 * returned building data to the Resource, Building and pin state. GetResources records the stored
 * amount before sending. CheckForResourcesCallback uses that amount after the reply to advance
 * quests and achievements, then resets it. SetResourceProductionForBuilding is public and is also
 * called from the callback. It upserts the production data, syncs the booster and production
 * timers keyed by building id, and updates storage and animation. Unless the request came from a
 * pin click, it also adds or removes resource pins.
 */
using UnityEngine;
using Assets;
using LightForce;

public class NetworkFunctionsResources : MonoBehaviour
{
		#region singelton

		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
		public static NetworkFunctionsResources SP;
		#endregion

		/// <summary>
		/// Storage amount at the moment a collection was requested. Only GetResources sets it, and
		/// the callback sets it back to 0, so a booster reply that follows a finished collection
		/// counts nothing.
		/// </summary>
		private int collectAmount;
		/// <summary>
		/// Only GetResources sets this; BuyBooster leaves it unchanged, so a booster reply uses the
		/// value from the last collection request.
		/// </summary>
		private bool pinClicked;

		/// <summary>
		/// Gets the resources.
		/// </summary>
		/// <param name="buildingID">Building I.</param>
		/// <param name="pinClicked">If set to <c>true</c> pin clicked.</param>
		public void GetResources(string buildingID, bool pinClicked)
		{
				// Read before the request is sent; buildingID is expected to be present in
				// SectorBuildings.
				this.collectAmount = Building.SP.SectorBuildings[buildingID].Storage.Amount;

				ParameterCollection parameterCollection = new ParameterCollection();
				parameterCollection.Add("module", "Resources");
				parameterCollection.Add("action", "clearStorage");
				parameterCollection.Add("id", buildingID.ToString());

				this.pinClicked = pinClicked;

				// Collection and booster replies share one callback, which tells them apart only
				// through collectAmount.
				NetworkController.SP.AddRequest(parameterCollection, CheckForResourcesCallback, false, false);
		}

		/// <summary>
		/// Buys the booster.
		/// </summary>
		/// <param name="buildingID">Building I.</param>
		public void BuyBooster(string buildingID)
		{
				ParameterCollection parameterCollection = new ParameterCollection();
				parameterCollection.Add("module", "Building");
				parameterCollection.Add("action", "buyBooster");
				parameterCollection.Add("id", buildingID.ToString());
				parameterCollection.Add("isResourceBuilding", true);

				NetworkController.SP.AddRequest(parameterCollection, CheckForResourcesCallback, false, false);
		}

		/// <summary>
		/// Sets the resource production for building.
		/// </summary>
		/// <param name="table">Table.</param>
		public void SetResourceProductionForBuilding(JsonObject table)
		{
				JsonObject info = table.GetObject("data");

				Resource.ResourceData newData = new Resource.ResourceData();

				// Starts from the stored entry when one exists, so any fields this method does not
				// assign keep their earlier values.
				if (Resource.SP.RessourceProductions.ContainsKey(table.GetString("id")))
				{
						newData = Resource.SP.RessourceProductions[table.GetString("id")];
				}

				newData.CurrentAmountStorage = info.GetObject("storage").GetInt("current").Value;
				newData.MaxAmountStorage = info.GetObject("storage").GetInt("maximum").Value;
				newData.Producing = info.GetBool("producing").Value;
				newData.Resource = (GameResources.RessourceTyp)info.GetInt("resource").Value;
				newData.RemainingTime = info.GetInt("remainingTime").Value;
				// Converts a per-hour rate into seconds per unit; for example, a rate of 120 gives
				// 30. The division is in float, so a rate of 0 gives infinity rather than
				// throwing.
				newData.ProductionTime = 3600f / info.GetInt("productionRate").Value;
				newData.ProductionRate = info.GetInt("productionRate").Value;
				newData.BoosterPrice = info.GetInt("boosterPrice").Value;
				newData.BoosterTime = info.GetInt("boosterDuration").Value;

				bool boosterFound = false;

				// When a booster is present, the building's booster timer is updated from the end
				// timestamp, or created if none exists. When no booster is present, the first
				// timer for this building is removed.
				if (info.ContainsKey("booster"))
				{
						for (int i = 0; i < Resource.SP.BoosterTimeEvents.Count; i++)
						{
								if (Resource.SP.BoosterTimeEvents[i].ObjectReference == table.GetString("id"))
								{
										Resource.SP.BoosterTimeEvents[i].RemainingTime = info.GetObject("booster").GetInt("end").Value - TimerController.GetTimestamp();
										boosterFound = true;
										break;
								}
						}

						if (!boosterFound)
						{
								TimerController.Timer boosterTimer = new TimerController.Timer();
								boosterTimer.ObjectReference = table.GetString("id");
								boosterTimer.StartTime = info.GetObject("booster").GetInt("start").Value;
								boosterTimer.EndTime = info.GetObject("booster").GetInt("end").Value;
								// For example, end 5000 with timestamp 4700 gives 300 remaining.
								boosterTimer.RemainingTime = boosterTimer.EndTime - TimerController.GetTimestamp();
								Resource.SP.BoosterTimeEvents.Add(boosterTimer);
						}
				}
				else
				{
						for (int i = 0; i < Resource.SP.BoosterTimeEvents.Count; i++)
						{
								if (Resource.SP.BoosterTimeEvents[i].ObjectReference == table.GetString("id"))
								{
										Resource.SP.BoosterTimeEvents.RemoveAt(i);
										break;
								}
						}
				}

				// Upsert keyed by building id.
				if (Resource.SP.RessourceProductions.ContainsKey(table.GetString("id")))
				{
						Resource.SP.RessourceProductions[table.GetString("id")] = newData;
				}
				else
				{
						Resource.SP.RessourceProductions.Add(table.GetString("id"), newData);
				}

				bool found = false;

				// While producing, the production timer for this building is updated or created
				// with the server's remaining time, and the building's storage and animation are
				// synced.
				if (newData.Producing)
				{
						for (int i = 0; i < Resource.SP.TimeEvents.Count; i++)
						{
								if (Resource.SP.TimeEvents[i].ObjectReference == table.GetString("id"))
								{
										Resource.SP.TimeEvents[i].RemainingTime = newData.RemainingTime;
										found = true;
										break;
								}
						}

						if (!found)
						{
								TimerController.Timer newTime = new TimerController.Timer();
								newTime.ObjectReference = table.GetString("id");
								newTime.RemainingTime = newData.RemainingTime;
								Resource.SP.TimeEvents.Add(newTime);
						}

						if (Building.SP.SectorBuildings.ContainsKey(table.GetString("id")))
						{
								Building.SP.SectorBuildings[table.GetString("id")].IsProducing = true;

								// Storage is copied out, edited and assigned back, which is
								// required if StorageData is a value type.
								Building.StorageData storage = Building.SP.SectorBuildings[table.GetString("id")].Storage;

								storage.Amount = table.GetObject("data").GetObject("storage").GetInt("current").Value;
								storage.MaxAmount = table.GetObject("data").GetObject("storage").GetInt("maximum").Value;
								storage.Resource = (GameResources.RessourceTyp)table.GetObject("data").GetInt("resource").Value;

								Building.SP.SectorBuildings[table.GetString("id")].Storage = storage;

								if (Building.SP.SectorBuildings[table.GetString("id")].Building != null)
								{
										Building.SP.SectorBuildings[table.GetString("id")].Building.GetComponent<AbstractBuilding>().ActivateModelAnimation();
								}
						}
				}
				else
				{
						// When not producing, the building's first production timer is dropped.
						for (int i = 0; i < Resource.SP.TimeEvents.Count; i++)
						{
								if (Resource.SP.TimeEvents[i].ObjectReference == table.GetString("id"))
								{
										Resource.SP.TimeEvents.RemoveAt(i);
										break;
								}
						}

						if (Building.SP.SectorBuildings.ContainsKey(table.GetString("id")))
						{
								// IsProducing is cleared in this branch.
								Building.SP.SectorBuildings[table.GetString("id")].IsProducing = false;

								Building.StorageData storage = Building.SP.SectorBuildings[table.GetString("id")].Storage;

								storage.Amount = table.GetObject("data").GetObject("storage").GetInt("current").Value;
								storage.MaxAmount = table.GetObject("data").GetObject("storage").GetInt("maximum").Value;
								storage.Resource = (GameResources.RessourceTyp)table.GetObject("data").GetInt("resource").Value;

								Building.SP.SectorBuildings[table.GetString("id")].Storage = storage;

								if (Building.SP.SectorBuildings[table.GetString("id")].Building != null)
								{
										Building.SP.SectorBuildings[table.GetString("id")].Building.GetComponent<AbstractBuilding>().DeactivateModelAnimation();
								}
						}
				}

				// Refreshes the overview window only if it is showing this building. The callback
				// repeats the same check, so the refresh can run twice per reply.
				if (BuildingOverviewWindow.SP.GetBuildingId() == table.GetString("id"))
				{
						ResourceProduction.SP.UpdateInfo();
				}

				// Pins are only changed when a BuildingController exists and the request did not
				// come from clicking a pin.
				if (BuildingController.SP != null && !this.pinClicked)
				{
						// The server's notification flag decides whether this building gets a
						// resource pin or has its pins removed.
						if (info.GetObject("storage").GetBool("notification").Value)
						{
								if (Building.SP.SectorBuildings.ContainsKey(table.GetString("id")))
								{
										BuildingController.SP.SetPin(table.GetString("id"), BuildingController.SP.ResourcePin);
								}
						}
						else
						{
								for (int i = 0; i < BuildingController.SP.SectorPins.Count; i++)
								{
										if (BuildingController.SP.SectorPins[i].gameObject != null && BuildingController.SP.SectorPins[i].GetComponent<ResourcePin>() != null && BuildingController.SP.SectorPins[i].GetComponent<ResourcePin>().GetId() == table.GetString("id"))
										{
												Destroy(BuildingController.SP.SectorPins[i]);
												BuildingController.SP.SectorPins.RemoveAt(i);
										}
								}
						}
				}
		}

		/// <summary>
		/// Just for setting singleton.
		/// </summary>
		private void Awake()
		{
				// The first instance keeps SP, and later instances never replace it.
				if (SP == null)
				{
						SP = this;
				}
		}

		/// <summary>
		/// Checks for resources callback.
		/// </summary>
		/// <param name="response">Response.</param>
		private void CheckForResourcesCallback(IJsonResult response)
		{
				JsonObject table = response.ToObject();

				// "buildingData" is required, while "storageData" and "playerData" are optional
				// and applied after the building data.
				this.SetResourceProductionForBuilding(table.GetObject("buildingData"));

				if (table.ContainsKey("storageData"))
				{
						NetworkFunctionsPlayer.SP.UpdateStorageData(table.GetObject("storageData"));
				}

				if (table.ContainsKey("playerData"))
				{
						NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));
				}

				if (BuildingOverviewWindow.SP.GetBuildingId() == table.GetObject("buildingData").GetString("id"))
				{
						ResourceProduction.SP.UpdateInfo();
				}

				// Only a collection with a positive stored amount counts. Every resource type
				// feeds the collect quests. Oil, mineral, iron ore, water and hydrogen also each
				// feed their own achievement.
				if (this.collectAmount > 0)
				{
						System.Collections.Generic.List<int> questSpecifiers = new System.Collections.Generic.List<int>();

						questSpecifiers.Add(table.GetObject("buildingData").GetObject("data").GetInt("resource").Value);

						QuestController.SP.CheckQuestStates(this.collectAmount, StoryQuests.QuestTaskType.collectResource, questSpecifiers);

						if (table.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.oil)
						{
								AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.collectOil);
						}
						else if (table.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.mineral)
						{
								AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.collectMinerals);
						}
						else if (table.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.ironOre)
						{
								AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.collectIron);
						}
						else if (table.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.water)
						{
								AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.storeWater);
						}
						else if (table.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.hydrogen)
						{
								AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.storeHydrogen);
						}
				}

				// Reset so a later booster reply is not counted as a collection.
				this.collectAmount = 0;

				// During tutorial steps 4 and 5, the sector pins are rechecked after each reply.
				if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
				{
						if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 4
								|| Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 5)
						{
								TutorialController.SP.CheckSectorPins();
						}
				}
		}
}
