using System;
using UnityEngine;

/// <summary>
/// Defines the <see cref="MobileAppTrackingManager" />.
/// </summary>
public class MobileAppTrackingManager : MonoBehaviour
{
    #region Fields

    private const string AdvertiserId = "ADVERTISER_ID";
    private const string ConversionKey = "CONVERSION_KEY";
    #endregion

    /// <summary>
    /// Track user actions.
    /// </summary>
    public static void ResumeFromBackground()
    {
        // Every exception is caught and ignored, so tracking errors never reach the caller.
        try
        {
            // Resumed sessions are measured only in release builds, and only for players with a
            // non-empty Id.
            if (!Debug.isDebugBuild)
            {  
                // if user registered, then track action
                if (!string.IsNullOrEmpty(Player.SP.CurrentPlayerData.Id))
                {
                    MATSDK.MATBinding.MeasureSession();
                }
            }
        }
        catch (Exception)
        {
        } 
    }

    /// <summary>
    /// Start tracking.
    /// </summary>
    /// <param name="userExist">Whether the user already existed before tracking.</param>
    public static void Track(bool userExist = false)
    {
        try
        {
            // Init runs on every call, before any other setting.
            MATSDK.MATBinding.Init(AdvertiserId, ConversionKey);

            // track new users
            if (!PlayerPrefs.HasKey("trackedByMAT"))
            {
                // The existing-user flag can only be sent on the first call on this device. Later
                // calls skip it even if userExist is true.
                if (userExist)
                {
                    MATSDK.MATBinding.SetExistingUser(true);
                }

                // This marker is stored in PlayerPrefs so the block above runs only once per
                // device.
                PlayerPrefs.SetInt("trackedByMAT", 1);
            }

            // use debug mode and allow duplicates in debug builds
            if (Debug.isDebugBuild)
            {
                Debug.Log("MAT Debug Start");
                MATSDK.MATBinding.SetDebugMode(true);
                MATSDK.MATBinding.SetAllowDuplicates(true);
            }
            else
            {
                MATSDK.MATBinding.SetDebugMode(false);
                MATSDK.MATBinding.SetAllowDuplicates(false);
            }

            Player.PlayerData playerData = Player.SP.CurrentPlayerData;

            // PaymentId, not Id, is sent as the user id.
            MATSDK.MATBinding.SetUserId(playerData.PaymentId.ToString());

            // This is measured after all settings are applied.
            MATSDK.MATBinding.MeasureSession();           
        }
        catch (Exception)
        {
        }              
    }
    
    /// <summary>
    /// Track users actions, args - type of action, and purchased product. 
    /// </summary>
    /// <param name="eventName">Type of the tracked action.</param>
    /// <param name="args">Action data, the level or the purchased product.</param>
    public static void TrackEvent(Events eventName, params object[] args)
    {
        // A missing args[0] or a wrong argument type throws here, and the event is dropped
        // silently.
        try
        {
            MATSDK.MATEvent events = new MATSDK.MATEvent();
            switch (eventName)
            {
                case Events.LevelUp:
                    events.name = "level_achieved";
                    // LevelUp expects args[0] to be a boxed int.
                    events.level = (int)args[0];
                    break;
                case Events.Payment:
                    // Payment expects args[0] to be a Product.
                    UnityEngine.Purchasing.Product product = (UnityEngine.Purchasing.Product)args[0];
                    MATSDK.MATItem item = new MATSDK.MATItem();
                    item.name = product.definition.id;
                    events.name = "purchase";
                    // localizedPrice is a decimal and is cast to double for revenue.
                    events.revenue = (double)product.metadata.localizedPrice;
                    events.currencyCode = product.metadata.isoCurrencyCode;
                    events.eventItems = new MATSDK.MATItem[] { item };                    
                    events.receipt = product.receipt;
                    break;
                case Events.TutorialDone:
                    events.name = "tutorial_complete";
                    break;
            }

            MATSDK.MATBinding.MeasureEvent(events);
        }
        catch (Exception)
        {
        }      
    }

    /// <summary>
    /// The kinds of action passed to TrackEvent.
    /// </summary>
    public enum Events
    {
        LevelUp,
        Payment,
        TutorialDone
    }
}
