/*
 * Nitro slots that replace a CarModel's default slots in race.
 */
using UnityEngine;

public class CarModelPartGroup : MonoBehaviour 
{
    public GameObject[] nitroEffectSlots;
}
