/*
 * Serializable pair of body and specular colors; the empty constructor lets serializers create it.
 */
using UnityEngine;

[System.Serializable]
public class CarColorPreset
{
	public Color bodyColor;
	public Color specColor;

	public CarColorPreset(){ }

	public CarColorPreset(Color bodyColor, Color specColor){
		this.bodyColor = bodyColor;
		this.specColor = specColor;
	}
}
