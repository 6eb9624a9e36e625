/*
 * Issues payment-related requests for the payment item, store packages, starter package and a
 * player refresh, and fills the PaymentPackages singleton from each reply. Each request is queued
 * on NetworkController with its own callback, and each callback ends by handing over to another
 * component: Loader's load phase, PaymentController, PlayerDataHUD or StarterPacketWindow. Store
 * packages are kept only when their tier is in paymentPackages, and an extra entry for the starter
 * package is added after them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public class NetworkFunctionsPayment : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] 
    public static NetworkFunctionsPayment SP;

    /// <summary>
    /// Tier names accepted from the server; their order does not matter because each package is
    /// compared with all of them.
    /// </summary>
    private string[] paymentPackages = { "t1", "t10", "t20", "t5", "t50", "t60" };

    public void GetPaymentItem()
    {
		ParameterCollection parameter = new ParameterCollection();
        parameter.Add("module", "Payment");
        parameter.Add("action", "getPaymentItem");
        NetworkController.SP.AddRequest(parameter, this.PaymentItemCallback);
    }

    public void GetPaymentPackages()
    {
		ParameterCollection parameter = new ParameterCollection();
        parameter.Add("module", "Payment");
        parameter.Add("action", "getMobilePackages");
        NetworkController.SP.AddRequest(parameter, this.PaymentPackagesCallback);
    }

    public void GetStarterPackage()
    {
        ParameterCollection parameter = new ParameterCollection();
        parameter.Add("module", "Payment");
        parameter.Add("action", "getStarterpackage");
        NetworkController.SP.AddRequest(parameter, this.StarterPackageCallback);
    }

    public void PaymentPlayerUpdate()
    {
        ParameterCollection parameter = new ParameterCollection();
        parameter.Add("module", "Player");
        parameter.Add("action", "getData");
        NetworkController.SP.AddRequest(parameter, this.PaymentPlayerUpdateCallback);
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Rebuilds PaymentItem: inactive replies give six empty entries keyed 0 to 5, active replies
    /// with paymentItem map package_1 to package_6 onto keys 0 to 5, and an active reply without
    /// paymentItem leaves the dictionary empty.
    /// </summary>
    private void PaymentItemCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();
        PaymentPackages.SP.PaymentItem.Clear();
        PaymentPackages.SP.PaymentItemIsSpell = false;
        if ((bool)json.GetBool("active") == true)
        {
            if (json.ContainsKey("paymentItem"))
            {
                // i runs 1 to 6 to match the package_ names, and i - 1 gives the 0-based key.
                for (int i = 1; i < 7; i++)
                {
                    PaymentPackages.PaymentItemData paymentItem = new PaymentPackages.PaymentItemData();
                    if (json.GetObject("paymentItem").GetObject("rewards").ContainsKey("package_" + i))
                    {
                        // A package that exists but has no spells keeps a default PaymentItemData;
                        // with spells, only the first array entry is read.
                        if (json.GetObject("paymentItem").GetObject("rewards").GetObject("package_" + i).ContainsKey("spells"))
                        {
                            JsonArray spells = json.GetObject("paymentItem").GetObject("rewards").GetObject("package_" + i).GetArray("spells");
                            JsonObject spell = (JsonObject)spells[0];
                            paymentItem.Id = (int)spell.GetInt("id");
                            paymentItem.Amount = (int)spell.GetInt("amount");
                            paymentItem.Type = PaymentPackages.PaymentItemType.spell;
                            // Becomes true if any of the six packages rewards a spell, after being
                            // reset to false above.
                            PaymentPackages.SP.PaymentItemIsSpell = true;
                        }
                    }
                    else
                    {
                        paymentItem.Id = 0;
                        paymentItem.Amount = 0;
                        paymentItem.Type = PaymentPackages.PaymentItemType.none;
                    }

                    PaymentPackages.SP.PaymentItem.Add(i - 1, paymentItem);
                }
            }
        }
        else
        {
            for (int i = 1; i < 7; i++)
            {
                PaymentPackages.PaymentItemData paymentItem = new PaymentPackages.PaymentItemData();
                paymentItem.Id = 0;
                paymentItem.Amount = 0;
                paymentItem.Type = PaymentPackages.PaymentItemType.none;
                PaymentPackages.SP.PaymentItem.Add(i - 1, paymentItem);
            }
        }

        // The load phase advances in both the active and inactive branches.
        Loader.SP.LoadPhase = 12;
    }

    /// <summary>
    /// Packages is replaced with a new dictionary on each reply, and a package whose parsing throws
    /// is logged and skipped without stopping the others.
    /// </summary>
    private void PaymentPackagesCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();
        JsonArray packagesJson = (JsonArray)json.GetArray("packages");
        PaymentPackages.SP.Packages = new Dictionary<string, PaymentPackages.PaymentPackageData>();

        int lastLoadedPackage = 1;
        for (int i = 0; i < packagesJson.Count; i++)
        {
            JsonObject packageJson = (JsonObject)packagesJson[i];
            try
            {
                for (int j = 0; j < this.paymentPackages.Length; j++)
                {
                    if (packageJson.GetString("tier").Equals(this.paymentPackages[j]))
                    {
                        PaymentPackages.PaymentPackageData temp = new PaymentPackages.PaymentPackageData();
                        // The store id is a fixed prefix plus the tier, and the same id is the
                        // dictionary key.
                        temp.Id = "com.alvario.spacebash." + packageJson.GetString("tier");

                        temp.Coins = (int)packageJson.GetInt("base");
                        // The server's bonus value includes the base, so the stored bonus is the
                        // difference, e.g. base 100 and bonus 120 give Coins 100 and Bonus 20.
                        temp.Bonus = (int)(packageJson.GetInt("bonus") - packageJson.GetInt("base"));
                        temp.Icon = packageJson.GetString("tier");
                        // Any aktion value other than the string "0" marks the package as best
                        // price.
                        if (packageJson.GetString("aktion").Equals("0"))
                        {
                            temp.IsBestPrice = false;
                        }
                        else
                        {
                            temp.IsBestPrice = true;
                        }

                        // Dictionary.Add throws on a repeated tier; the catch below logs it and
                        // the first entry stays.
                        PaymentPackages.SP.Packages.Add(temp.Id, temp);
                        lastLoadedPackage++;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Cannot load package " + ex);
            }
        }

        // The starter package entry is added after the loop with zero coins, zero bonus and no
        // icon.
        PaymentPackages.PaymentPackageData starterPackage = new PaymentPackages.PaymentPackageData();
        starterPackage.Id = PaymentPackages.SP.StarterPackageIdent;
        starterPackage.Coins = 0;
        starterPackage.Bonus = 0;
        starterPackage.Icon = string.Empty;
        starterPackage.IsBestPrice = false;
        PaymentPackages.SP.Packages.Add(starterPackage.Id, starterPackage);

        // PaymentController is notified only after Packages is complete, including the starter
        // entry.
        PaymentController.SP.GetPaymentConfigOnComplete();
    }

    /// <summary>
    /// Applies only the sections present in the reply, then refreshes quest data on the HUD in
    /// every case.
    /// </summary>
    private void PaymentPlayerUpdateCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();

        if (json.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(json.GetObject("playerData"));
        }

        if (json.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(json.GetObject("storageData"));
        }

        if (json.ContainsKey("ownUnits"))
        {
            FightingUnits.SP.FightingUnitsInformation = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(json.GetArray("ownUnits"));
        }

        if (json.ContainsKey("ownSpells"))
        {
            FightingSpells.SP.FightingSpellsInformation = NetworkFunctionsFightingSpells.SP.UpdateFightingSpellsData(json.GetArray("ownSpells"));
        }

        PlayerDataHUD.SP.UpdateQuestData();
    }

    /// <summary>
    /// Items holds one entry per starter resource, followed by an entry with Id -1 holding the coin
    /// amount and one with Id -2 holding fightMaximum, so code reading Items must tell these ids
    /// apart from resource ids.
    /// </summary>
    private void StarterPackageCallback(IJsonResult response)
    {
        PaymentPackages.StarterPackageData temp = new PaymentPackages.StarterPackageData();
        temp.Items = new List<PaymentPackages.StarterPackageItemData>();

        JsonObject json = response.ToObject();
        JsonArray resources = json.GetObject("startpackage").GetArray("resources");
        for (int i = 0; i < resources.Count; i++)
        {
            JsonObject id = (JsonObject)resources[i];
            PaymentPackages.StarterPackageItemData temp2 = new PaymentPackages.StarterPackageItemData();
            temp2.Id = (int)id.GetInt("id");
            temp2.Amount = id.GetInt("amount").Value;
            temp.Items.Add(temp2);
        }

        PaymentPackages.StarterPackageItemData temp3 = new PaymentPackages.StarterPackageItemData();
        temp3.Id = -1;
        temp3.Amount = (int)json.GetObject("startpackage").GetInt("coins");
        temp.Items.Add(temp3);

        PaymentPackages.StarterPackageItemData temp4 = new PaymentPackages.StarterPackageItemData();
        temp4.Id = -2;
        temp4.Amount = (int)json.GetObject("startpackage").GetInt("fightMaximum");
        temp.Items.Add(temp4);
        
        temp.Coins = 162;
        temp.Ident = PaymentPackages.SP.StarterPackageIdent;

        // The starter package is replaced as a whole before StarterPacketWindow is told to update.
        PaymentPackages.SP.StarterPackage = temp;
        StarterPacketWindow.SP.UpdateData();
    }
}
