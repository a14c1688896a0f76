/*
 * Each time it is enabled, shows the player's remaining mechanic races, hiding that group when
 * none remain.
 */
using UnityEngine;

public class MechanicMapItem : MapItem
{
	public GameObject raceGroup;
	public TextMesh raceDisplay;

	void OnEnable()
	{
		raceGroup.SetActive((int)PlayerData.MechanicRaces > 0);
		raceDisplay.text = PlayerData.MechanicRaces.ToString();
	}
}
