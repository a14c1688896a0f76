/*
 * Holds two ranged floats and a color set in the inspector, and publishes the last awakened
 * instance in a static field that OnDestroy clears; SetValue writes one value to both floats.
 */
using UnityEngine;
public class ShaderGlobalAttributes : MonoBehaviour
{
	public static ShaderGlobalAttributes instance;
	public string SceneMatteBrightness;
	[Range(1f, 2f)]
	public float attribute1;
	public string FakeAO;
	[Range(-105f, 1f)]
	public float attribute2;
	public string RimColor;
	public Color color1;
	private void Awake()
	{
		instance = this;
	}
	public void SetValue(float attrib)
	{
		attribute1 = attrib;
		attribute2 = attrib;
		Refresh();
	}
	private void Refresh()
	{
	}
	private void OnValidate()
	{
		Refresh();
	}
	private void OnDestroy()
	{
		instance = null;
	}
}
