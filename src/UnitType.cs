/// <summary>
/// Unit types as the server numbers them (FightingUnitData.Type, also the index into
/// FightingCharacterController.UnitPrefabs); 0 is no unit. 13 to 16 fly.
/// </summary>
public enum UnitType
{
    Melee = 1,
    LongRange = 2,
    Healer = 3,
    SniperUnit = 4,
    Tank = 5,
    FlameUnit = 6,
    StunUnit = 7,
    Stealth = 8,
    Catapult = 9,
    Mortar = 10,
    LaserUnit = 11,
    MacheteUnit = 12,
    FlyingUnit = 13,
    Bomb = 14,
    RangedBalloon = 15,
    Toxinhunter = 16
}
