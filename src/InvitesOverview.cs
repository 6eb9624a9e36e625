#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// The gui for all player invites/requests.
/// </summary>
public class InvitesOverview : MonoBehaviour
{
    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static InvitesOverview SP;

    /// <summary>
    /// The menu tabs of this window.
    /// </summary>
    public GameObject MenuTabs;

    /// <summary>
    /// The main menu header animation holder.
    /// </summary>
    public GameObject HeaderAnimation;

    /// <summary>
    /// The invite BG.
    /// </summary>
    public GameObject InviteBG;

    /// <summary>
    /// The invite grid.
    /// </summary>
    public Transform InviteGrid;

    /// <summary>
    /// The invites content.
    /// </summary>
    public GameObject InvitesContent;

    /// <summary>
    /// The request BG.
    /// </summary>
    public GameObject ReqestBG;

    /// <summary>
    /// The request content.
    /// </summary>
    public GameObject RequestContent;

    /// <summary>
    /// The request grid.
    /// </summary>
    public Transform RequestGrid;

    /// <summary>
    /// The tab invites active.
    /// </summary>
    public UISprite TabInvitesActive;

    /// <summary>
    /// The tab requests active.
    /// </summary>
    public UISprite TabRequestsActive;

    /// <summary>
    /// The invites scrollview.
    /// </summary>
    public GameObject ScrollViewInvites;

    /// <summary>
    /// The requests scrollview.
    /// </summary>
    public GameObject ScrollViewRequests;

    /// <summary>
    /// The invites scrollbar.
    /// </summary>
    public GameObject ScrollbarInvites;

    /// <summary>
    /// The requests scrollbar.
    /// </summary>
    public GameObject ScrollbarRequests;

    /// <summary>
    /// The tab identifier.
    /// </summary>
    private int tabId;

    /// <summary>
    /// List of all invite items.
    /// </summary>
    private System.Collections.Generic.List<GameObject> inviteItems = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// List of all request items.
    /// </summary>
    private System.Collections.Generic.List<GameObject> requestItems = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init()
    {
        // Start is called by hand to reset the header and tabs each time the window opens, not
        // only on first enable.
        this.HeaderAnimation.GetComponent<WindowHeader>().Start();
        this.MenuTabs.GetComponent<MenuTabs>().Start();

        this.InvitesContent.SetActive(true);
        this.RequestContent.SetActive(false);
        // -1 matches no tab, so the first SetCategory call with 0 or 1 always rebuilds; it also
        // means the scrollbar setup started below matches no case and leaves both scrollbars
        // hidden until a tab is picked.
        this.tabId = -1;
        this.TabInvitesActive.spriteName = "tab_s";
        this.TabRequestsActive.spriteName = "tab_n";
        // Scrollbars stay hidden until SetupScrollbar has let the layout settle, avoiding a flash
        // of wrong size.
        this.ScrollbarInvites.gameObject.SetActive(false);
        this.ScrollbarRequests.gameObject.SetActive(false);

        this.SetInvites();
    }

    /// <summary>
    /// Raises the buton close window event.
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Sets the category.
    /// </summary>
    /// <param name="tabId">Tab identifier.</param>
    public void SetCategory(int tabId)
    {
        // Clicking the already active tab does nothing, so the list is not rebuilt or reset in
        // scroll position.
        if (this.tabId != tabId)
        {
            this.tabId = tabId;

            // Only 0 (invites) and 1 (requests) are handled; any other value is stored but changes
            // nothing on screen.
            switch (this.tabId)
            {
                case 0:
                    this.InvitesContent.SetActive(true);
                    this.RequestContent.SetActive(false);
                    this.TabInvitesActive.spriteName = "tab_s";
                    this.TabRequestsActive.spriteName = "tab_n";
                    this.SetInvites();

                    break;
                case 1:
                    this.InvitesContent.SetActive(false);
                    this.RequestContent.SetActive(true);
                    this.TabInvitesActive.spriteName = "tab_n";
                    this.TabRequestsActive.spriteName = "tab_s";
                    this.SetRequests();

                    break;
            }
        }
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
    /// Updates the invites.
    /// </summary>
    private void SetInvites()
    {
        // Each tab keeps its own item list, so rebuilding invites leaves the request rows
        // untouched.
        for (int i = 0; i < this.inviteItems.Count; i++)
        {
            Destroy(this.inviteItems[i]);
        }

        this.inviteItems.Clear();

        for (int i = 0; i < Friends.SP.PlayerInvites.Count; i++)
        {
            GameObject resultItem = Instantiate(this.InviteBG, new Vector3(), new Quaternion()) as GameObject;
            resultItem.transform.parent = this.InviteGrid;
            resultItem.transform.localScale = new Vector3(1f, 1f, 1f);

            resultItem.name = "slot_" + i;
            // Odd rows get "Nothing" here, unlike the empty name used in the result lists; both
            // give a striped list.
            string spriteName = "Nothing";

            if (i % 2 == 0)
            {
                spriteName = "tab";
            }

            resultItem.GetComponent<InviteItemManager>().SetData(Friends.SP.PlayerInvites[i].Id, Friends.SP.PlayerInvites[i].Name, Friends.SP.PlayerInvites[i].Level, spriteName);

            this.inviteItems.Add(resultItem);
        }

        // The coroutine is started before repositionNow is set, which is fine because it waits
        // three frames before reading the layout.
        this.StartCoroutine(this.SetupScrollbar());
        this.InviteGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Updates the requests.
    /// </summary>
    private void SetRequests()
    {
        for (int i = 0; i < this.requestItems.Count; i++)
        {
            Destroy(this.requestItems[i]);
        }

        this.requestItems.Clear();

        for (int i = 0; i < Friends.SP.PlayerRequests.Count; i++)
        {
            GameObject resultItem = Instantiate(this.ReqestBG, new Vector3(), new Quaternion()) as GameObject;
            resultItem.transform.parent = this.RequestGrid;
            resultItem.transform.localScale = new Vector3(1f, 1f, 1f);

            resultItem.name = "slot_" + i;
            string spriteName = "Nothing";

            if (i % 2 == 0)
            {
                spriteName = "tab";
            }

            resultItem.GetComponent<RequestItemManager>().SetData(Friends.SP.PlayerRequests[i].Id, Friends.SP.PlayerRequests[i].Name, Friends.SP.PlayerRequests[i].Level, spriteName);

            this.requestItems.Add(resultItem);
        }

        // Same order as SetInvites; the coroutine chooses the scroll view by tabId at the time it
        // resumes.
        this.StartCoroutine(this.SetupScrollbar());
        this.RequestGrid.GetComponent<UIGrid>().repositionNow = true;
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

        // tabId is read after the wait, so switching tabs within those frames resets the newly
        // chosen tab's scroll view instead.
        switch (this.tabId)
        {
            case 0:
                // Zero position and zero clip offset put the list back at its top.
                this.ScrollViewInvites.transform.localPosition = new Vector3();
                this.ScrollViewInvites.GetComponent<UIPanel>().clipOffset = new Vector2();
                this.ScrollbarInvites.gameObject.SetActive(true);
                this.ScrollViewInvites.GetComponent<UIScrollView>().UpdateScrollbars();

                break;
            case 1:
                this.ScrollViewRequests.transform.localPosition = new Vector3();
                this.ScrollViewRequests.GetComponent<UIPanel>().clipOffset = new Vector2();
                this.ScrollbarRequests.gameObject.SetActive(true);
                this.ScrollViewRequests.GetComponent<UIScrollView>().UpdateScrollbars();

                break;
        }
    }
}
