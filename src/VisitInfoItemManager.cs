#pragma warning disable SA1309
#pragma warning disable SA1401
using System;
using UnityEngine;

/// <summary>
/// Item in the visit info window.
/// </summary>
public class VisitInfoItemManager : MonoBehaviour
{
    /// <summary>
    /// The visit background.
    /// </summary>
    public UISprite VisitdBG;

    /// <summary>
    /// The player visit icon.
    /// </summary>
    public UISprite PlayerVisit;

    /// <summary>
    /// The friend visit icon.
    /// </summary>
    public UISprite FriendVisit;

    /// <summary>
    /// The visit date.
    /// </summary>
    public UILabel VisitDate;

    /// <summary>
    /// Sets the visit data.
    /// </summary>
    /// <param name="backgroundName">Background sprite name.</param>
    /// <param name="player">If set to <c>true</c> the player visited.</param>
    /// <param name="friend">If set to <c>true</c> a friend visited.</param>
    /// <param name="date">Visit date in seconds since 1970.</param>
    public void SetVisitData(string backgroundName, bool player, bool friend, int date)
    {
        this.VisitdBG.spriteName = backgroundName;
        // The date counts seconds from 1970-01-01 with no time zone shift, e.g. 86400 gives
        // 1970-01-02.
        DateTime visitDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
        visitDateTime = visitDateTime.AddSeconds(date);

        // Only day and month are compared, not the year, so a date from the same day a year ago
        // also shows as today.
        if (visitDateTime.Day == DateTime.Today.Day && visitDateTime.Month == DateTime.Today.Month)
        {
            this.VisitDate.text = Translation.SP.GetTranslation("TODAY");
        }
        else
        {
            // AddDays(-1) handles month edges: on 1 March it compares against the last day of
            // February.
            if (visitDateTime.Day == DateTime.Today.AddDays(-1).Day && visitDateTime.Month == DateTime.Today.AddDays(-1).Month)
            {
                this.VisitDate.text = Translation.SP.GetTranslation("YESTERDAY");
            }
            else
            {
                // Older dates show as day.month.two-digit year, e.g. 05.03.21.
                this.VisitDate.text = visitDateTime.ToString("dd.MM.yy");
            }
        }

        if (player)
        {
            this.PlayerVisit.spriteName = "icn_help_1";
            this.PlayerVisit.alpha = 1f;
        }
        else
        {
            this.PlayerVisit.spriteName = "icn_menu_kontakte";
            // A missing visit shows a faded 30 % generic icon in place of the coloured one.
            this.PlayerVisit.alpha = .3f;
        }

        if (friend)
        {
            this.FriendVisit.spriteName = "icn_help_2";
            this.FriendVisit.alpha = 1f;
        }
        else
        {
            this.FriendVisit.spriteName = "icn_menu_kontakte";
            this.FriendVisit.alpha = .3f;
        }
    }
}
