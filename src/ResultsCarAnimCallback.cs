/*
 * Plays braking sounds when animation events call StartedBraking or StartedBraking2 by name.
 */
using UnityEngine;

public class ResultsCarAnimCallback : MonoBehaviour 
{
	public ImprovedAudioSource brakingSound;
	public ImprovedAudioSource brakingSound2;

    void StartedBraking ()
    {
        brakingSound.Play ();
    }

    void StartedBraking2 ()
    {
        brakingSound2.Play ();
    }
}
