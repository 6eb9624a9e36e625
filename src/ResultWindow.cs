#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// The gui for the results of a player search.
/// </summary>
public class ResultWindow : MonoBehaviour
{
    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static ResultWindow SP;

    /// <summary>
    /// The result BG.
    /// </summary>
    public GameObject ResultBG;

    /// <summary>
    /// The result grid.
    /// </summary>
    public Transform ResultGrid;

    /// <summary>
    /// The scrollbar.
    /// </summary>
    public GameObject Scrollbar;

    /// <summary>
    /// The scrollview.
    /// </summary>
    public GameObject Scrollview;

    /// <summary>
    /// List of all result items.
    /// </summary>
    private System.Collections.Generic.List<GameObject> resultItems = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init()
    {
        // Rebuilds from Friends.SP.PlayerSearch each call; old rows are destroyed first to avoid
        // duplicates.
        for (int i = 0; i < this.resultItems.Count; i++)
        {
            Destroy(this.resultItems[i]);
        }

        this.resultItems.Clear();

        for (int i = 0; i < Friends.SP.PlayerSearch.Count; i++)
        {
            GameObject resultItem = Instantiate(this.ResultBG, new Vector3(), new Quaternion()) as GameObject;
            resultItem.transform.parent = this.ResultGrid;
            resultItem.transform.localScale = new Vector3(1f, 1f, 1f);

            resultItem.name = "slot_" + i;

            // Empty name on odd rows, "tab" on even rows, so results show alternating stripes.
            string spriteName = string.Empty;

            if (i % 2 == 0)
            {
                spriteName = "tab";
            }

            // The search result carries the full-list and invite flags so each row can decide its
            // button state itself.
            resultItem.GetComponent<ResultItemManager>().SetData(Friends.SP.PlayerSearch[i].Id, Friends.SP.PlayerSearch[i].Name, Friends.SP.PlayerSearch[i].Level, Friends.SP.PlayerSearch[i].FriendListFull, Friends.SP.PlayerSearch[i].AllowFriendInvites, spriteName);

            this.resultItems.Add(resultItem);
        }

        // Layout happens on the grid's next update; SetupScrollbar waits three frame ends before
        // using it.
        this.ResultGrid.GetComponent<UIGrid>().repositionNow = true;
        this.StartCoroutine(this.SetupScrollbar());
    }

    /// <summary>
    /// Raises the buton close window event.
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Setups the scrollbar.
    /// </summary>
    /// <returns>IEnumerator.</returns>
    private System.Collections.IEnumerator SetupScrollbar()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        // The 87 position and -87 clip offset cancel out and show the list from the top.
        this.Scrollview.transform.localPosition = new Vector3(0f, 87f, 0f);
        this.Scrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0f, -87f);
        this.Scrollbar.gameObject.SetActive(true);
        this.Scrollview.GetComponent<UIScrollView>().UpdateScrollbars();
    }
}
