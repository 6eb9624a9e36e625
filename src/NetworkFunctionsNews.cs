/*
 * Fetches news from the server, rebuilds the shared News.SP.GameNews list from the reply and, when
 * the player is in the normal game view of a sector they own, downloads each news picture before
 * queuing the start-up pop-ups. A similar coroutine downloads the picture of the first
 * advertisement. Marking news as read is a separate request: SetReadStatusRequest keeps the item
 * id and the follow-up window in fields, and DeleteNewsCallback reads both when the reply arrives,
 * so a second call before that reply overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

public class NetworkFunctionsNews : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set by the first instance's Awake; later instances leave it unchanged.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] 
	public static NetworkFunctionsNews SP;

    /// <summary>
    /// Window chosen by SetReadStatusRequest for DeleteNewsCallback: the payment value opens
    /// PaymentWindow, any other value opens NewsWindow.
    /// </summary>
    private int closeState;
    /// <summary>
    /// Id sent with the last read request, matched against GameNews when its reply comes back.
    /// </summary>
    private string newsIdent  = string.Empty;


    /// <summary>
    /// Requests the full news list; NewsUpdateCallback handles the reply.
    /// </summary>
    public void GetNewsRequest()
    {
		ParameterCollection parameter = new ParameterCollection();
        parameter.Add("module", "News");
        parameter.Add("action", "getNews");
		NetworkController.SP.AddRequest(parameter, this.NewsUpdateCallback);
    }
    /// <summary>
    /// Waits for the first advertisement's picture when it has a non-empty URL, then refreshes
    /// AdvertismentWindow, which happens even when there is no advertisement at all.
    /// </summary>
    public IEnumerator LoadAdvertismentTextures()
    {
        if (Advertisement.SP.GameAdvertisement.Count > 0)
        {
            if (Advertisement.SP.GameAdvertisement[0].PictureURL.Length > 0)
            {
                yield return base.StartCoroutine(this.LoadNewAdvertismentTexture(Advertisement.SP.GameAdvertisement[0].PictureURL));
            }
        }

        AdvertismentWindow.SP.UpdateAdvertisement();
    }

    /// <summary>
    /// Pictures are downloaded one after another, each awaited before the next starts, so the
    /// pop-ups below are queued only after every picture has been stored.
    /// </summary>
    public IEnumerator LoadTextures()
    {
        // Load Texture for News available
        for (int i = 0; i < News.SP.GameNews.Count; i++)
        {
            if (News.SP.GameNews[i].PictureURL.Length > 0)
            {
                yield return base.StartCoroutine(this.LoadNewTexture(News.SP.GameNews[i].PictureURL, i));
            }
        }

        // Set MenuState for StartUp
        if (Fight.SP.FightRewards.Count > 0)
        {
            // Pop-ups are added in the order fight reward, news, advertisement, and OpenStartPopUp
            // runs after all three checks.
            MenuController.SP.GameStartPopUps.Add(MenuController.MenuStates.fightReward);
        }

        if (News.SP.GameNews.Count > 0)
        {
            MenuController.SP.GameStartPopUps.Add(MenuController.MenuStates.news);
        }

        if ((Advertisement.SP.GameAdvertisement.Count > 0))
        {
            MenuController.SP.GameStartPopUps.Add(MenuController.MenuStates.advertisment);
        }

        MenuController.SP.OpenStartPopUp();
    }

    /// <summary>
    /// Only the id goes to the server; showNextNews decides the follow-up window: the Type of the
    /// first item still in GameNews, otherwise inGame. With showNextNews true, GameNews must not be
    /// empty.
    /// </summary>
    public void SetReadStatusRequest(string ident, bool showNextNews)
    {
		ParameterCollection parameter = new ParameterCollection();
        parameter.Add("module", "News");
        parameter.Add("action", "setRead");
        parameter.Add("newsId", ident);
        this.newsIdent = ident;

        if (showNextNews)
        {
            // The news Type is later compared with the payment menu state, so a Type equal to that
            // value routes to PaymentWindow instead of NewsWindow.
            this.closeState = News.SP.GameNews[0].Type;
        }
        else
        {
            this.closeState = (int)MenuController.MenuStates.inGame;
        }

		NetworkController.SP.AddRequest(parameter, this.DeleteNewsCallback);
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Items with the stored id are removed only when the server confirms the read, but the
    /// follow-up window opens either way.
    /// </summary>
    private void DeleteNewsCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();
        if ((bool)json.GetBool("read") == true)
        {
            for (int i = 0; i < News.SP.GameNews.Count; i++)
            {
                if (News.SP.GameNews[i].Id.Equals(this.newsIdent))
                {
                    News.SP.GameNews.Remove(News.SP.GameNews[i]);
                }
            }
        }

        if (this.closeState == (int)MenuController.MenuStates.payment)
        {
            PaymentWindow.SP.Init();
        }
        else
        {
            NewsWindow.SP.Init();
        }
    }

    /// <summary>
    /// Waits for the download, names the texture after the advertisement's Id and assigns the
    /// changed element back into the list, so the change is kept even if AdvertisementData is a
    /// value type.
    /// </summary>
    private IEnumerator LoadNewAdvertismentTexture(string url)
    {
        WWW download = new WWW(url);
        yield return download;
        Debug.Log(url);
        Advertisement.AdvertisementData data = Advertisement.SP.GameAdvertisement[0];
        data.Picture = download.texture;
        data.Picture.name = Advertisement.SP.GameAdvertisement[0].Id;
        Advertisement.SP.GameAdvertisement[0] = data;
    }

    /// <summary>
    /// Same steps as the advertisement version, but for the news item at index; the index comes
    /// from LoadTextures' loop, so GameNews must not change while downloads run.
    /// </summary>
    private IEnumerator LoadNewTexture(string url, int index)
    {
        WWW download = new WWW(url);
        yield return download;
        Debug.Log(url);
        News.NewsData data = News.SP.GameNews[index];
        data.Picture = download.texture;
        data.Picture.name = News.SP.GameNews[index].Id;
        News.SP.GameNews[index] = data;
    }

    /// <summary>
    /// Clears GameNews and refills it from the reply, keeping only the first picture URL of each
    /// item, or an empty string when the array is empty.
    /// </summary>
    private void NewsUpdateCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();

        News.SP.GameNews.Clear();
        JsonArray newsJsonArray = json.GetArray("news");
        for (int i = 0; i < newsJsonArray.Count; i++)
        {
            JsonObject newsJson = (JsonObject)newsJsonArray[i];
            News.NewsData temp = new News.NewsData();

            temp.Id = newsJson.GetString("id");
            temp.Title = newsJson.GetString("title");
            temp.Type = (int)newsJson.GetInt("type");
            // The verbatim pattern matches the four characters backslash, r, backslash, n sent as
            // text and turns each occurrence into a real line break.
            temp.Description = newsJson.GetString("message").Replace(@"\r\n", "\r\n");
            if (newsJson.GetArray("pictureUrl").Count > 0)
            {
                temp.PictureURL = (string)newsJson.GetArray("pictureUrl")[0];
            }
            else
            {
                temp.PictureURL = string.Empty;
            }

            News.SP.GameNews.Add(temp);
        }

        // In build scene 0 the reply only advances Loader's phase; elsewhere pictures and pop-ups
        // load only if the player owns the sector, no fight is active, nothing is being placed, no
        // friend is being visited and the menu is inGame.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
        {
            Loader.SP.LoadPhase = 8;
        }
        else if (Sector.SP.CurrentSector.IsOwner == true)
        {
            if (Fight.SP.FightInformation.Active == false)
            {
                if (BuildingController.SP == null || BuildingController.SP.GetPlaceMode() == PlaceMode.none)
                {
                    if (Player.SP.CurrentPlayerData.PlayerInteraction.IsVisitFriend == false && MenuController.SP.GetState() == MenuController.MenuStates.inGame)
                    {
                        StartCoroutine(this.LoadTextures());
                    }
                }
            }
        }
    }
}
