/*
 * Component that holds the PlayerCar it shows.
 */
using UnityEngine;

public class PlayerCarViewer : MonoBehaviour {

    public PlayerCar playerCar;
}
