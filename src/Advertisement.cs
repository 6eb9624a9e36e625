/*
 * Holds the game's advertisement entries in a list on a component reached through the static SP.
 * Only the first instance is assigned to SP, and the list starts empty in Awake.
 */
using System.Collections.Generic;

using UnityEngine;

public class Advertisement : MonoBehaviour
{
    public enum AdvertisementTypes
    {
        otherApp,
        paymentSale,
        itemSale
    }

    /* data class */
    public struct AdvertisementData
    {
        public string Id;
        public string BackgroundColor;
        public string Link;
        /// <summary>
        /// Picture is a Unity Texture held alongside PictureURL; nothing here loads one from the
        /// other.
        /// </summary>
        public Texture Picture;
        public string PictureURL;
        public int Start;
        public int End;
        public AdvertisementTypes Type;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Advertisement SP;

    public List<AdvertisementData> GameAdvertisement { get; set; }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        this.GameAdvertisement = new List<AdvertisementData>();
    }
}
