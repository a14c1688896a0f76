/*
 * A MonoBehaviour whose Start and Update hooks do no work.
 */
using UnityEngine;

public class ResultsRacer : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
