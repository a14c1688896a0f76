/*
 * Makes scene lights flicker by toggling GameObjects from DOTween sequences with random timing.
 * Each Start method builds a sequence whose OnComplete calls the same method again, so every light
 * keeps looping with fresh random times once it has been started. Each neon light gets its own
 * sequence, stored by index in neonSeq.
 */
using UnityEngine;
using DG.Tweening;

public class MainPicFlasher : MonoBehaviour
{
    public GameObject garageLight;
    public GameObject[] neonLights;
    public GameObject windowLight;

    Sequence garageSeq;
    Sequence[] neonSeq;
    Sequence windowSeq;

    void Start()
    {
    }
    
    void StartGarage()
    {
        // The int overload of Random.Range gives 10 to 19 whole seconds. Both blink points fall in
        // [0, total - 0.5), for example [0, 11.5) when the total is 12. The sequence ends at its
        // last callback, not at total_duration.
        float total_duration = UnityEngine.Random.Range(10, 20);

        float point_1_time = UnityEngine.Random.Range(0f, total_duration - 0.5f);
        float point_2_time = UnityEngine.Random.Range(0f, total_duration - 0.5f);

        garageSeq = DOTween.Sequence()
           .InsertCallback(point_1_time, () => { garageLight.SetActive(false); })
           .InsertCallback(point_1_time + 0.2f, () => { garageLight.SetActive(true); })
           .InsertCallback(point_2_time, () => { garageLight.SetActive(false); })
           .InsertCallback(point_2_time + 0.2f, () => { garageLight.SetActive(true); })
           .OnComplete(StartGarage);
        garageSeq.Play();
    }

    void StartNeons()
    {
        // The array is sized to neonLights so that StartNeon can store each light's sequence by
        // index.
        neonSeq = new Sequence[neonLights.Length];

        for (int i = 0; i < neonLights.Length; i++)
        {
            StartNeon(i);
        }
    }

    void StartNeon(int index)
    {
        float point_1_time = UnityEngine.Random.Range(0f, 19f);

		// Copied to a local so that each callback closure toggles this light only.
		var neonLight = neonLights[index];
        // Six toggles over 0.9 s, ending with the light on, are followed by a 3 to 9 second pause
        // before this light's sequence is rebuilt with a new start point.
        neonSeq[index] = DOTween.Sequence()
           .InsertCallback(point_1_time, () => { neonLight.SetActive(false); })
           .InsertCallback(point_1_time + 0.2f, () => { neonLight.SetActive(true); })
           .InsertCallback(point_1_time + 0.3f, () => { neonLight.SetActive(false); })
           .InsertCallback(point_1_time + 0.5f, () => { neonLight.SetActive(true); })
           .InsertCallback(point_1_time + 0.7f, () => { neonLight.SetActive(false); })
           .InsertCallback(point_1_time + 0.9f, () => { neonLight.SetActive(true); })
           .AppendInterval(UnityEngine.Random.Range(3, 10))
           .OnComplete(() => { StartNeon(index); });
        neonSeq[index].Play();
    }

    void StartWindows()
    {
        float total_duration = UnityEngine.Random.Range(25, 35);

        // The light turns off after 25 to 34 seconds and back on after another 25 to 34 seconds,
        // then the cycle is rebuilt.
        windowSeq = DOTween.Sequence()
           .InsertCallback(total_duration, () => { windowLight.SetActive(false); })
           .InsertCallback(total_duration + UnityEngine.Random.Range(25, 35), () => { windowLight.SetActive(true); })
           .OnComplete(StartWindows);
        windowSeq.Play();
    }
}
