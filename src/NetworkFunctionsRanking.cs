/*
 * Builds achievement and ranking requests for NetworkController, then parses the JSON replies into
 * the shared Achievements and Ranking singletons and moves the menus along. Each request method
 * first sets per-instance state (isRankingReward, rankingType, playerName) and then queues its
 * request. The callback reads that state when the reply arrives, so the state always reflects the
 * last request sent of that kind. Both achievement requests reply into GetAchievmentsCallback,
 * which hands the array to UpdateAchievments. Both ranking requests reply into
 * GetLevelRankingCallback, which rebuilds whichever ranking sections the reply carries and then
 * refreshes the window that rankingType selects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets;

public class NetworkFunctionsRanking : MonoBehaviour
{
		#region singelton

		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
		public static NetworkFunctionsRanking SP;
		#endregion

		/// <summary>
		/// Name to highlight in the next ranking reply. Each ranking request resets it to the
		/// current player's name, and a name search replaces it with the searched name.
		/// </summary>
		private string playerName = string.Empty;
		/// <summary>
		/// 1 means league and 2 means level; it picks which RankingWindow refresh runs at the end
		/// of GetLevelRankingCallback. It stays 0 until the first ranking request, and while it is
		/// 0 neither refresh runs.
		/// </summary>
		private int rankingType;
		/// <summary>
		/// Tells UpdateAchievments whether the reply answers a reward claim (true) or a plain fetch
		/// (false). The two cases differ only when no unclaimed finished achievements are queued.
		/// </summary>
		private bool isRankingReward;

		/// <summary>
		/// Gets the achievments request.
		/// </summary>
		public void GetAchievmentsRequest()
		{
				// Marks a plain fetch, so a reply with nothing to claim only refreshes the ranking
				// window.
				this.isRankingReward = false;
				ParameterCollection parameterCollection = new ParameterCollection();
				parameterCollection.Add("module", "Achievements");
				parameterCollection.Add("action", "getAchievements");
				NetworkController.SP.AddRequest(parameterCollection, this.GetAchievmentsCallback, false, false);
		}

		/// <summary>
		/// Gets the achievement reward request.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void GetAchievementRewardRequest(string id)
		{
				// Marks a reward claim, so a reply with nothing left to claim steps back out of
				// the reward menu.
				this.isRankingReward = true;
				ParameterCollection parameterCollection = new ParameterCollection();
				parameterCollection.Add("module", "Achievements");
				parameterCollection.Add("action", "receiveReward");
				parameterCollection.Add("id", id);
				NetworkController.SP.AddRequest(parameterCollection, this.GetAchievmentsCallback, false, false);
		}

		/// <summary>
		/// Gets the league ranking request.
		/// </summary>
		/// <param name="page">Page.</param>
		/// <param name="name">name.</param>
		public void GetLeagueRankingRequest(int page, string name)
		{
				this.rankingType = 1;
				ParameterCollection parameterCollection = new ParameterCollection();
				parameterCollection.Add("module", "Game");
				parameterCollection.Add("action", "rankingLeague");
				// The player's own name is highlighted unless a name search below overrides it.
				this.playerName = Player.SP.CurrentPlayerData.Name;
				// A page of 0 or more wins and keeps the own-name highlight. A page of -1 with a
				// non-empty name searches by that name instead. Page -1 with an empty name sends
				// neither parameter. When page is negative, name must not be null, because its
				// Length is read.
				if (page > -1)
				{
						parameterCollection.Add("page", page);
				}
				else if (name.Length > 0)
				{
						parameterCollection.Add("name", name);
						this.playerName = name;
				}

				// League replies also go to the level callback, which parses both sections;
				// rankingType 1 makes it refresh the league view.
				NetworkController.SP.AddRequest(parameterCollection, this.GetLevelRankingCallback, false, false);
		}

		/// <summary>
		/// Gets the level ranking request.
		/// </summary>
		/// <param name="page">Page.</param>
		/// <param name="name">name.</param>
		public void GetLevelRankingRequest(int page, string name)
		{
				// Same parameter rules as the league request; rankingType 2 makes the shared
				// callback refresh the level view.
				this.rankingType = 2;
				ParameterCollection parameterCollection = new ParameterCollection();
				parameterCollection.Add("module", "Game");
				parameterCollection.Add("action", "rankingLevel");
				this.playerName = Player.SP.CurrentPlayerData.Name;
				if (page > -1)
				{
						parameterCollection.Add("page", page);
				}
				else if (name.Length > 0)
				{
						parameterCollection.Add("name", name);
						this.playerName = name;
				}

				NetworkController.SP.AddRequest(parameterCollection, this.GetLevelRankingCallback, false, false);
		}

		/// <summary>
		/// Updates the achievments.
		/// </summary>
		/// <param name="array">Array.</param>
		public void UpdateAchievments(JsonArray array)
		{
				// The player's achievement collection is rebuilt from scratch on every reply and
				// keyed by each entry's id.
				Achievements.SP.PlayerAchievements.Clear();
				for (int i = 0; i < array.Count; i++)
				{
						JsonObject table = (JsonObject)array[i];
						Achievements.AchievementData entry = new Achievements.AchievementData();

						entry.Id = table.GetInt("id").Value;
						entry.ServerId = table.GetString("_id");
						// Icon takes the same "id" value as Id.
						entry.Icon = table.GetInt("id").Value;
						entry.Step = table.GetInt("step").Value;
						entry.CurrentAmount = table.GetInt("amount").Value;
						// "next" is read without a ContainsKey check, unlike "reward" below, so
						// every entry is expected to carry it.
						entry.BasicAmount = table.GetObject("next").GetInt("basic").Value;
						entry.NextAmount = table.GetObject("next").GetInt("amount").Value;
						entry.GotReward = table.GetBool("gotReward").Value;
						entry.Finished = table.GetBool("finished").Value;

						entry.Reward = new System.Collections.Generic.List<Achievements.AchievemenRewardData>();

						// "reward" is optional, and rewards with an amount of 0 or less are
						// dropped, so Reward can end up empty.
						if (table.ContainsKey("reward"))
						{
								JsonArray rewardArray = table.GetArray("reward");
								for (int j = 0; j < rewardArray.Count; j++)
								{
										JsonObject rewardTable = (JsonObject)rewardArray[j];
										if (rewardTable.GetInt("amount").Value > 0)
										{
												Achievements.AchievemenRewardData reward = new Achievements.AchievemenRewardData();

												reward.Type = rewardTable.GetInt("type").Value;
												reward.Amount = rewardTable.GetInt("amount").Value;

												entry.Reward.Add(reward);
										}
								}
						}

						Achievements.SP.PlayerAchievements.Add(entry.Id, entry);

						// Only in the scene with build index 1 are finished, unclaimed
						// achievements queued for the reward screen. CurrentReachedAchievement is
						// not cleared here and carries over between replies, so ServerId matching
						// keeps an entry from being queued twice.
						if (SceneManager.GetActiveScene().buildIndex == 1 && entry.Finished && !entry.GotReward)
						{
								bool alreadyAdded = false;
								for (int j = 0; j < Achievements.SP.CurrentReachedAchievement.Count; j++)
								{
										if (Achievements.SP.CurrentReachedAchievement[j].ServerId.Equals(entry.ServerId))
										{
												alreadyAdded = true;
												break;
										}
								}

								if (!alreadyAdded)
								{
										Achievements.SP.CurrentReachedAchievement.Add(entry);
								}
						}
				}

				// A non-empty queue opens the reward window only when no fight is active and the
				// player is in their own sector; otherwise the queue waits for a later reply.
				if (Achievements.SP.CurrentReachedAchievement.Count > 0)
				{
						if (!Fight.SP.FightInformation.Active)
						{
								if (Sector.SP.CurrentSector.IsOwner)
								{
										AchievementReward.SP.Init();
										MenuController.SP.SwitchMenuState(MenuController.MenuStates.achievementReward);
								}
						}
				}
				else if (this.isRankingReward)
				{
						// After a claim leaves nothing queued, the menu steps back. If it lands on
						// the ranking menu, the achievement list refreshes. Otherwise, a player in
						// a sector they do not own and not on a friend visit is sent home.
						MenuController.SP.MenustateStepBack();
						if (MenuController.SP.GetState() == MenuController.MenuStates.ranking)
						{
								RankingWindow.SP.SetAchievements();
						}
						else
						{
								if (!Sector.SP.CurrentSector.IsOwner)
								{
										if (!Player.SP.CurrentPlayerData.PlayerInteraction.IsVisitFriend)
										{
												FightEndWindow.SP.GoHome();
										}
								}
						}
				}
				else
				{
						// A plain fetch with nothing queued only refreshes the ranking window's
						// achievement list.
						RankingWindow.SP.SetAchievements();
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
		/// Gets the achievments callback.
		/// </summary>
		/// <param name="response">Response.</param>
		private void GetAchievmentsCallback(IJsonResult response)
		{
				JsonObject table = response.ToObject();
				// "achievements" is read unconditionally, while "playerData" is optional and
				// applied after the achievements.
				this.UpdateAchievments(table.GetArray("achievements"));

				if (table.ContainsKey("playerData"))
				{
						NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));
				}
		}

		/// <summary>
		/// Gets the level ranking callback.
		/// </summary>
		/// <param name="response">Response.</param>
		private void GetLevelRankingCallback(IJsonResult response)
		{
				JsonObject table = response.ToObject();

				// Both shield index lists are cleared even when the reply holds only one section.
				// The other ranking's data then stays but loses its shield indexes.
				Ranking.SP.LevelRankingShields.Clear();
				Ranking.SP.LeagueRankingShield.Clear();

				if (table.ContainsKey("rankingLevel"))
				{
						Ranking.RankingData data = new Ranking.RankingData();
						// Page and page count come from the reply, not from the page that was
						// requested.
						data.CurrentPage = table.GetObject("rankingLevel").GetInt("page").Value;
						data.MaxPages = table.GetObject("rankingLevel").GetInt("pages").Value;
						data.Ranking = new System.Collections.Generic.List<Ranking.RankingEntryData>();

						JsonArray array = table.GetObject("rankingLevel").GetArray("ranking");

						for (int i = 0; i < array.Count; i++)
						{
								JsonObject entryTable = (JsonObject)array[i];
								Ranking.RankingEntryData entry = new Ranking.RankingEntryData();

								entry.Rank = entryTable.GetInt("position").Value;
								entry.Id = entryTable.GetString("id");
								entry.Avatar = entryTable.GetInt("avatar").Value;
								entry.HomeSector = entryTable.GetString("sector");
								entry.PlayerName = entryTable.GetString("name");
								entry.Level = entryTable.GetInt("level").Value;
								entry.Score = entryTable.GetInt("score").Value;
								entry.League = entryTable.GetInt("league").Value;
								entry.Fame = entryTable.GetInt("fame").Value;
								// Converts the server's shield end timestamp into remaining time.
								// For example, shield 1000 with timestamp 940 gives 60; negative
								// results are clamped to 0 below.
								entry.Shield = entryTable.GetInt("shield").Value - TimerController.GetTimestamp();
								entry.FameWin = entryTable.GetObject("fight").GetInt("fameWin").Value;
								entry.FameLoose = entryTable.GetObject("fight").GetInt("fameLoose").Value;
								// Only the level ranking reads defensive wins; the league parse
								// sets them to 0.
								entry.DefendFights = entryTable.GetObject("fight").GetInt("winPassive").Value;
								entry.WonFights = entryTable.GetObject("fight").GetInt("win").Value;
								entry.FightRewards = new System.Collections.Generic.List<ResourceCheck.ResourceCostsData>();

								if (entryTable.GetObject("fight").ContainsKey("maxResources"))
								{
										JsonArray resourceArray = entryTable.GetObject("fight").GetArray("maxResources");
										for (int j = 0; j < resourceArray.Count; j++)
										{
												JsonObject resourceTable = (JsonObject)resourceArray[j];
												ResourceCheck.ResourceCostsData res = new ResourceCheck.ResourceCostsData();

												res.Resource = (GameResources.RessourceTyp)resourceTable.GetInt("resource").Value;
												res.Amount = resourceTable.GetInt("amount").Value;

												entry.FightRewards.Add(res);
										}
								}

								// A value of 1 enables the action, and any other value disables
								// it.
								if (entryTable.GetInt("friends").Value == 1) entry.AddFriend = true;
								else entry.AddFriend = false;

								if (entryTable.GetInt("messages").Value == 1) entry.SendMessage = true;
								else entry.SendMessage = false;

								// For a still-shielded entry, the index it will have in
								// data.Ranking is recorded, because Count before the Add at the
								// end of the loop equals that index. For example, the third entry
								// records 2.
								if (entry.Shield < 0) entry.Shield = 0.0f;
								else Ranking.SP.LevelRankingShields.Add(data.Ranking.Count);

								// The match ignores case under the current culture. Every match
								// calls SetMarkedPlayerId, so the last matching entry wins.
								if (string.Compare(this.playerName, entry.PlayerName, System.StringComparison.CurrentCultureIgnoreCase) == 0)
								{
										RankingWindow.SP.SetMarkedPlayerId(entry.Id);
										Debug.Log(entry.Id);
								}

								data.Ranking.Add(entry);
						}

						// The whole level ranking is replaced; no entries from earlier pages are
						// kept.
						Ranking.SP.LevelRanking = data;
				}

				if (table.ContainsKey("rankingLeague"))
				{
						// Mirrors the level parse with three differences: DefendFights is 0,
						// shielded indexes go to LeagueRankingShield, and no log is written on a
						// name match.
						Ranking.RankingData data = new Ranking.RankingData();
						data.CurrentPage = table.GetObject("rankingLeague").GetInt("page").Value;
						data.MaxPages = table.GetObject("rankingLeague").GetInt("pages").Value;
						data.Ranking = new System.Collections.Generic.List<Ranking.RankingEntryData>();

						JsonArray array = table.GetObject("rankingLeague").GetArray("ranking");

						for (int i = 0; i < array.Count; i++)
						{
								JsonObject entryTable = (JsonObject)array[i];
								Ranking.RankingEntryData entry = new Ranking.RankingEntryData();

								entry.Rank = entryTable.GetInt("position").Value;
								entry.Id = entryTable.GetString("id");
								entry.Avatar = entryTable.GetInt("avatar").Value;
								entry.HomeSector = entryTable.GetString("sector");
								entry.PlayerName = entryTable.GetString("name");
								entry.Level = entryTable.GetInt("level").Value;
								entry.Score = entryTable.GetInt("score").Value;
								entry.League = entryTable.GetInt("league").Value;
								entry.Fame = entryTable.GetInt("fame").Value;
								entry.Shield = entryTable.GetInt("shield").Value - TimerController.GetTimestamp();
								entry.FameWin = entryTable.GetObject("fight").GetInt("fameWin").Value;
								entry.FameLoose = entryTable.GetObject("fight").GetInt("fameLoose").Value;
								entry.DefendFights = 0;
								entry.WonFights = entryTable.GetObject("fight").GetInt("win").Value;
								entry.FightRewards = new System.Collections.Generic.List<ResourceCheck.ResourceCostsData>();

								if (entryTable.GetObject("fight").ContainsKey("maxResources"))
								{
										JsonArray resourceArray = entryTable.GetObject("fight").GetArray("maxResources");
										for (int j = 0; j < resourceArray.Count; j++)
										{
												JsonObject resourceTable = (JsonObject)resourceArray[j];
												ResourceCheck.ResourceCostsData res = new ResourceCheck.ResourceCostsData();

												res.Resource = (GameResources.RessourceTyp)resourceTable.GetInt("resource").Value;
												res.Amount = resourceTable.GetInt("amount").Value;

												entry.FightRewards.Add(res);
										}
								}

								if (entryTable.GetInt("friends").Value == 1) entry.AddFriend = true;
								else entry.AddFriend = false;

								if (entryTable.GetInt("messages").Value == 1) entry.SendMessage = true;
								else entry.SendMessage = false;

								if (entry.Shield < 0) entry.Shield = 0.0f;
								else Ranking.SP.LeagueRankingShield.Add(data.Ranking.Count);

								if (string.Compare(this.playerName, entry.PlayerName, System.StringComparison.CurrentCultureIgnoreCase) == 0)
								{
										RankingWindow.SP.SetMarkedPlayerId(entry.Id);
								}

								data.Ranking.Add(entry);
						}

						Ranking.SP.LeagueRanking = data;
				}

				// The refresh follows the last request's type, not which sections the reply
				// actually contained.
				switch (this.rankingType)
				{
						case 1:
								RankingWindow.SP.SetLeagueRanking();
								break;
						case 2:
								RankingWindow.SP.SetLevelRanking();
								break;
				}
		}
}
