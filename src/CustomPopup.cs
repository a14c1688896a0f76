using I2.Loc;
using UnityEngine.UI;

public class CustomPopup : Popup
{
	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
