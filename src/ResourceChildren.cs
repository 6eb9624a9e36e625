/*
 * Fills one resource row with an icon, an amount label whose colour shows whether the player has
 * enough, and an optional progress bar. SetResourceData picks the text and colour from storage,
 * coins or free settlers, and it hides the bar. SetProgressBar must therefore come after it, and
 * SetResourceAmountAsString can overwrite the label later with free text.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ResourceChildren : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Picture;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ResourceAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISimpleBar ProgressBar;

    /// <summary>
    /// Holds the integer value of the resource type. SetResourceData uses it to decide whether
    /// press scaling is enabled.
    /// </summary>
    private int resourceId;

    public void SetResourceAmountAsString(Color textColor, string amount)
    {
        this.ResourceAmount.color = textColor;
        this.ResourceAmount.text = amount;
    }

    public void SetResourceID(GameResources.RessourceTyp id)
    {
        this.resourceId = (int)id;
    }

    public void SetResourceData(GameResources.RessourceTyp id, int amount, string iconName)
    {
        this.resourceId = (int)id;
        // Scaling is switched off first and turned back on only for non-negative ids.
        if (this.gameObject.GetComponent<UIButtonScale>() != null)
        {
            this.gameObject.GetComponent<UIButtonScale>().enabled = false;
            if (this.resourceId > -1)
            {
                this.gameObject.GetComponent<UIButtonScale>().enabled = true;
            }
        }

        if (Storage.SP.StorageResources.ContainsKey(id))
        {
            // A shortfall shows red with have/need, so 40 in storage against 100 required gives
            // "40/100". Enough shows green with only the amount.
            if (amount > Storage.SP.StorageResources[id].Amount)
            {
                this.ResourceAmount.color = Color.red;
                this.ResourceAmount.text = Storage.SP.StorageResources[id].Amount.ToString("n0", Player.SP.Culture_Info) + "/" + amount.ToString("n0", Player.SP.Culture_Info);
            }
            else
            {
                this.ResourceAmount.color = Color.green;
                this.ResourceAmount.text = amount.ToString("n0", Player.SP.Culture_Info);
            }
        }
        else
        {
            if (id == GameResources.RessourceTyp.coins)
            {
                // Coins change only the colour; the text is always the required amount.
                if (amount > Player.SP.CurrentPlayerData.Coins)
                {
                    this.ResourceAmount.color = Color.red;
                }
                else
                {
                    this.ResourceAmount.color = Color.green;
                }

                this.ResourceAmount.text = amount.ToString("n0", Player.SP.Culture_Info);
            }
            else if (id == GameResources.RessourceTyp.settler)
            {
                // Free settlers are the total minus those in use. With 10 total and 12 in use the
                // result is -2, so any need turns red and the free count is clamped for display,
                // giving "0/1".
                if (amount > Player.SP.CurrentPlayerData.SettlerAmount - Player.SP.CurrentPlayerData.RealSettler)
                {
                    this.ResourceAmount.color = Color.red;
                    int freeSettlers = Player.SP.CurrentPlayerData.SettlerAmount - Player.SP.CurrentPlayerData.RealSettler;
                    if (freeSettlers < 0)
                    {
                        freeSettlers = 0;
                    }

                    this.ResourceAmount.text = freeSettlers.ToString("n0", Player.SP.Culture_Info) + "/" + amount.ToString("n0", Player.SP.Culture_Info);
                }
                else
                {
                    this.ResourceAmount.color = Color.green;
                    this.ResourceAmount.text = amount.ToString("n0", Player.SP.Culture_Info);
                }
            }
            else
            {
                // Types outside storage, coins and settlers are shown in white without a check.
                this.ResourceAmount.text = amount.ToString("n0", Player.SP.Culture_Info);
                this.ResourceAmount.color = Color.white;
            }
        }

        this.Picture.spriteName = iconName;
        if (this.ProgressBar != null)
        {
            this.ProgressBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// There is no null check here, unlike SetResourceData, so the row must have a ProgressBar
    /// assigned.
    /// </summary>
    public void SetProgressBar(int current, int max)
    {
        this.ProgressBar.CurrentValue = current;
        this.ProgressBar.MaxValue = max;

        this.ProgressBar.gameObject.SetActive(true);
    }
}
