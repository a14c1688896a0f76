/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;



public class ReturnAskPlayerBox : MonoBehaviour
{

    void Start()
    {
	
    }
	
    void Update()
    {
	
    }
}
