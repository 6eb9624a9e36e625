/*
 * Rebuilds a scrollable list of the stored contacts that are not blocked, one row per contact, and
 * keeps at most one row's checkbox set at a time. Init destroys the previous rows, creates new
 * ones, asks the grid to reposition and starts a coroutine that sets up the scroll view a few
 * frames later. Each row calls ToogleCheckbox through SP with its own index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ContactSender : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ContactSender SP;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ResultBG;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ResultGrid;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ResultScrollview;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Scrollbar;

    /// <summary>
    /// Rows created by the last Init, in the same order as the indices handed to each row.
    /// </summary>
    private List<GameObject> resultItems = new List<GameObject>();

    public void Init()
    {
        this.Scrollbar.gameObject.SetActive(false);
        // Old rows are destroyed and the list cleared, so repeated Init calls don't stack rows.
        for (int i = 0; i < this.resultItems.Count; i++)
        {
            Destroy(this.resultItems[i]);
        }

        this.resultItems.Clear();

        int index = 0;

        foreach (KeyValuePair<string, Messages.ContactData> pair in Messages.SP.Contacts)
        {
            if (!pair.Value.Blocked)
            {
                GameObject newObject = Instantiate(this.ResultBG, Vector3.zero, new Quaternion()) as GameObject;
                newObject.transform.parent = this.ResultGrid;
                newObject.transform.localScale = new Vector3(1f, 1f, 1f);
                newObject.transform.localPosition = Vector3.zero;

                string background = string.Empty;
                // index counts only rows actually added, so stripes alternate over visible rows:
                // the first, third and fifth rows get "tab", the others an empty sprite name.
                if (index % 2 == 0)
                {
                    background = "tab";
                }

                newObject.name = "slot_" + pair.Key;
                // resultItems.Count before the Add equals the row's own position in the list,
                // which is the index ToogleCheckbox compares against.
                newObject.GetComponent<ContactSenderManager>().SetData(pair.Value.PlayerName, this.resultItems.Count, background);
                this.resultItems.Add(newObject);
                index++;
            }
        }

        this.ResultGrid.GetComponent<UIGrid>().repositionNow = true;
        StartCoroutine(SetupScrollbar());
    }

    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
    }

    public void ToogleCheckbox(int index)
    {
        for (int i = 0; i < this.resultItems.Count; i++)
        {
            if (i != index)
            {
                this.resultItems[i].GetComponent<ContactSenderManager>().Checkbox.value = false;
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

    /// <summary>
    /// Yields to the end of frame three times after Init, then places the scroll view at y 87 with
    /// a clip offset of -87, turns the scrollbar on and refreshes it.
    /// </summary>
    private IEnumerator SetupScrollbar()
    {
        int i = 0;
        while (i < 3)
        {
            yield return new WaitForEndOfFrame();
            i++;
        }

        this.ResultScrollview.localPosition = new Vector3(0f, 87f, 0f);
        this.ResultScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0f, -87f);
        this.Scrollbar.gameObject.SetActive(true);
        this.ResultScrollview.GetComponent<UIScrollView>().UpdateScrollbars();
    }
}
