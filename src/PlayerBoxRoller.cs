/*
 * Roller component that adds nothing to the behaviour of VerticalRoller.
 */
using UnityEngine;

public class PlayerBoxRoller : VerticalRoller {

}
