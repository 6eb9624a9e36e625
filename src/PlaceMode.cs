/// <summary>
/// What BuildingController does with taps on the ground: nothing, move a chosen building,
/// edit the whole layout, fight, or place a building bought in the shop.
/// </summary>
public enum PlaceMode
{
    none,
    place,
    globalPlace,
    battle,
    purchase
}
