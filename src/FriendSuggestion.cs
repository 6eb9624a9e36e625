#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// The gui for a friend suggestion.
/// </summary>
public class FriendSuggestion : MonoBehaviour
{
    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static FriendSuggestion SP;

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
        // Only sends the request; the list is built later when UpdateItems is called, so nothing
        // is shown until then.
        NetworkFunctionsFriends.SP.GetFriendSuggestionRequest();
    }

    /// <summary>
    /// Raises the buton close window event.
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Updates the result.
    /// </summary>
    public void UpdateItems()
    {
        // Old rows are destroyed before rebuilding so repeated calls never stack duplicates;
        // Destroy takes effect at the end of the frame.
        for (int i = 0; i < this.resultItems.Count; i++)
        {
            Destroy(this.resultItems[i]);
        }

        this.resultItems.Clear();

        // One row per suggestion; an empty list leaves the grid empty but still runs the scrollbar
        // setup.
        for (int i = 0; i < Friends.SP.FriendSuggestions.Count; i++)
        {
            GameObject resultItem = Instantiate(this.ResultBG, new Vector3(), new Quaternion()) as GameObject;
            resultItem.transform.parent = this.ResultGrid;
            resultItem.transform.localScale = new Vector3(1f, 1f, 1f);

            string spriteName = string.Empty;

            // Even rows get the "tab" background and odd rows an empty sprite name, giving
            // alternating stripes: rows 0, 2, 4 striped.
            if (i % 2 == 0)
            {
                spriteName = "tab";
            }

            resultItem.name = "slot_" + i;
            resultItem.GetComponent<ResultItemManager>().SetData(Friends.SP.FriendSuggestions[i].Id, Friends.SP.FriendSuggestions[i].Name, Friends.SP.FriendSuggestions[i].Level, Friends.SP.FriendSuggestions[i].FriendListFull, Friends.SP.FriendSuggestions[i].AllowFriendInvites, spriteName);

            this.resultItems.Add(resultItem);
        }

        // The grid lays out its children on its next update, so positions are not final at this
        // point.
        this.ResultGrid.GetComponent<UIGrid>().repositionNow = true;
        this.StartCoroutine(this.SetupScrollbar());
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
        // Waits three frame ends so the grid reposition and the destroyed rows have settled before
        // the scroll view is measured.
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        // Position 87 and clip offset -87 cancel each other, so the visible area starts at the top
        // of the list.
        this.Scrollview.transform.localPosition = new Vector3(0f, 87f, 0f);
        this.Scrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0f, -87f);
        this.Scrollbar.gameObject.SetActive(true);
        this.Scrollview.GetComponent<UIScrollView>().UpdateScrollbars();
    }
}
