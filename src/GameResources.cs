using UnityEngine;

/// <summary>
/// Game resources
/// </summary>
public class GameResources : MonoBehaviour
{
    /// <summary>
    /// Resource types
    /// </summary>
    public enum RessourceTyp
    {
        /// <summary>
        /// The names are lowercase. If these values are matched to data by name, renaming or
        /// reordering them would break that matching.
        /// </summary>
        hydrogen,
        oil,
        mineral,
        crystal,
        water,
        ironOre,
        algae,
        proteinPowder,
        fuel,
        energyDrink,
        ammo,
        gas,

        /// <summary>
        /// Keys that are not resources lie outside the server ids 0..11 and have no counter in
        /// Resources. Coins are -1, the key ResourceCheck uses.
        /// </summary>
        coins = -1,
        settler = -2,
        time = -3,
        none = -4,
        buildingPermissions = -5
    }

    /// <summary>
    /// Resource data
    /// </summary>
    public struct Resources
    {
        /// <summary>
        /// There is one counter per RessourceTyp value, so a new type in the enum needs a field
        /// here too.
        /// </summary>
        public int Algae;
        public int ProteinPowder;
        public int Ammo;
        public int EnergyDrink;
        public int Fuel;
        public int Gas;
        public int Hydrogen;
        public int IronOre;
        public int Mineral;
        public int Crystal;
        public int Oil;
        public int Water;
    }
}
