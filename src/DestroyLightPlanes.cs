/*
 * At start, removes its object if a fight is active.
 */
using UnityEngine;

public class DestroyLightPlanes : MonoBehaviour
{
    private void Start()
    {
        if (Fight.SP.FightInformation.Active == true)
        {
            Destroy(this.gameObject);
        }
    }
}
