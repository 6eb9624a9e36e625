// Stand-in for the MATSDK app-tracking plug-in (MATBinding, MATEvent, MATItem), as MobileAppTrackingManager calls it.
// A tracking service: nothing is sent; the binding records what it is given.
using System.Collections.Generic;

namespace MATSDK
{
    public struct MATItem
    {
        public string name;
    }

    public struct MATEvent
    {
        public string name;
        public int? level;
        public double? revenue;
        public string currencyCode;
        public MATItem[] eventItems;
        public string receipt;
    }

    public static class MATBinding
    {
        /// <summary>Names of the events measured so far, in order.</summary>
        public static readonly List<string> MeasuredEvents = new List<string>();

        public static string AdvertiserId { get; private set; }
        public static string ConversionKey { get; private set; }
        public static int Sessions { get; private set; }
        public static bool ExistingUser { get; private set; }
        public static bool DebugMode { get; private set; }
        public static bool AllowDuplicates { get; private set; }
        public static string UserId { get; private set; }

        public static void Init(string advertiserId, string conversionKey)
        {
            AdvertiserId = advertiserId;
            ConversionKey = conversionKey;
        }

        public static void MeasureSession() { Sessions++; }
        public static void SetExistingUser(bool existingUser) { ExistingUser = existingUser; }
        public static void SetDebugMode(bool debugMode) { DebugMode = debugMode; }
        public static void SetAllowDuplicates(bool allowDuplicates) { AllowDuplicates = allowDuplicates; }
        public static void SetUserId(string userId) { UserId = userId; }
        public static void MeasureEvent(MATEvent matEvent) { MeasuredEvents.Add(matEvent.name); }
    }
}
