/*
 * Sends the request to remove a sector obstacle and merges obstacle lists from the server into
 * Obstacle.SP.SectorObstacles. RemoveObstacleCallback first applies the returned player data, then
 * UpdateObstacleData parses each block into ObstacleData, and finally ObstacleController refreshes
 * all obstacles. For ids already in the dictionary the old GameObject is destroyed and the
 * obstacle is instantiated again from the new data; new ids are only stored.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class NetworkFunctionsObstacle : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] 
	public static NetworkFunctionsObstacle SP;

    /// <summary>
    /// With buyWithCoins the request adds locked=1; otherwise that parameter is left out entirely.
    /// </summary>
    public void RemoveObstacleRequest(string obstacleId, bool buyWithCoins)
    {
		ParameterCollection parameter = new ParameterCollection();
		parameter.Add("module", "Sector");
        parameter.Add("action", "removeBlock");
        parameter.Add("id", obstacleId);

        if (buyWithCoins)
        {
            parameter.Add("locked", 1);
        }

		NetworkController.SP.AddRequest(parameter, this.RemoveObstacleCallback);
    }

    /// <summary>
    /// Only ids present in the array are touched; dictionary entries missing from it stay as they
    /// were.
    /// </summary>
    public void UpdateObstacleData(JsonArray array)
    {
        for (int i = 0; i < array.Count; i++)
        {
            JsonObject obstacleJson = (JsonObject)array[i];
            Obstacle.ObstacleData temp = new Obstacle.ObstacleData();

            temp.Id = obstacleJson.GetString("id");
            temp.Name = obstacleJson.GetString("name");
            temp.Level = (int)obstacleJson.GetInt("level");
            temp.ModelId = (int)obstacleJson.GetInt("blockId");
            // Grid x goes to X, grid y to Z and rotation to W, e.g. position (3,5) with rotation
            // 90 gives (3,0,5,90).
            temp.Position = new Vector4(
                (int)obstacleJson.GetObject("position").GetInt("x"),
                0,
                (int)obstacleJson.GetObject("position").GetInt("y"),
                (int)obstacleJson.GetInt("rotation"));
            // Width and height map to X and Z, with a fixed height of 1 in Y.
            temp.Size = new Vector3(
                (int)obstacleJson.GetObject("dimensions").GetInt("width"),
                1,
                (int)obstacleJson.GetObject("dimensions").GetInt("height"));
            temp.CurrencyCosts = (int)obstacleJson.GetObject("price").GetInt("coins");
            // A destroyed key means removal is already running, and its value becomes EndTime.
            if (obstacleJson.ContainsKey("destroyed"))
            {
                temp.State = Obstacle.ObstacleStates.removing;
                temp.EndTime = (int)obstacleJson.GetInt("destroyed");
            }
            else
            {
                temp.State = Obstacle.ObstacleStates.normal;
            }

            JsonArray resources = obstacleJson.GetArray("resources");
            temp.ResourceCosts = new List<ResourceCheck.ResourceCostsData>();
            for (int j = 0; j < resources.Count; j++)
            {
                JsonObject resource = (JsonObject)resources[j];
                ResourceCheck.ResourceCostsData tempRC = new ResourceCheck.ResourceCostsData();
                tempRC.Resource = (GameResources.RessourceTyp)resource.GetInt("resource");
                tempRC.Amount = (int)resource.GetInt("amount");
                temp.ResourceCosts.Add(tempRC);
            }

            // Set only when the key exists; otherwise the field keeps the ObstacleData default.
            if (obstacleJson.ContainsKey("resourcesLocked"))
            {
                temp.PriceResourcesLocked = (int)obstacleJson.GetInt("resourcesLocked");
            }

            if (Obstacle.SP.SectorObstacles.ContainsKey(obstacleJson.GetString("id")))
            {
                // The info display is cleared before the old object is destroyed, and the new data
                // is stored under the id before InstantiateObstacles is called with only that id.
                Obstacle.SP.SectorObstacles[obstacleJson.GetString("id")].Obstacle.GetComponent<AbstractObstacles>().DestroyInfoDisplayTime();
                Destroy(Obstacle.SP.SectorObstacles[obstacleJson.GetString("id")].Obstacle.gameObject);
                Obstacle.SP.SectorObstacles[obstacleJson.GetString("id")] = temp;
                ObstacleController.SP.InstantiateObstacles(temp.Id);
            }
            else
            {
                Obstacle.SP.SectorObstacles.Add(obstacleJson.GetString("id"), temp);
            }
        }
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    private void RemoveObstacleCallback(IJsonResult response)
    {
        NetworkFunctionsPlayer.SP.UpdatePlayerData(response.ToObject().GetObject("playerData"));
        this.UpdateObstacleData(response.ToObject().GetObject("sectorData").GetArray("blocks"));
        ObstacleController.SP.UpdateAllObstacles();
    }
}
