/*
 * A nitro gauge: an arrow that turns between two angles and a circular bar, both driven by the
 * car's nitro time as a fraction of a fixed 6 second scale. SetCar has to be called before Update
 * runs, because Update reads the car.
 */
using DG.Tweening;
using UnityEngine;

public class RaceNitro : MonoBehaviour
{
    public Transform arrow;
    public float arrowMinAngle;
    public float arrowMaxAngle;
    public float arrowSpeed = 1;
    private float angleSpread;

    private Car car;
    private float maxTime = 6;

    public CircularColoredBar nitroBar;
    private float maxProgress;
    private float currentProgress;

    public ParticleSystem particles;
    public GameObject nitroGlow;
    public SpriteRenderer arrowTrail;

    private void Awake()
    {
        angleSpread = arrowMaxAngle - arrowMinAngle;

        nitroGlow.SetActive(false);
    }

    public void ToggleAnim(bool enable)
    {
        if (enable)
        {
            particles.Play();
        }
        else
        {
            particles.Stop();
        }
    }

    public void NitroStarted()
    {
        nitroGlow.SetActive(true);
    }

    public void NitroStopped()
    {
        nitroGlow.SetActive(false);
        // Stopping resets the arrow to its minimum angle and empties the bar, not back to the
        // full-tank position that SetCar set.
        arrow.SetLocalEulerZ(arrowMinAngle);
        nitroBar.Set(0, 0);
    }

    public void SetCar(CarHolder carHolder)
    {
        car = carHolder.simCar;
        // Example: NitroMaxTime 3 gives maxProgress 0.5, so a full tank points the arrow halfway
        // through its range.
        maxProgress = car.NitroMaxTime / maxTime;

        arrow.SetLocalEulerZ(arrowMinAngle + maxProgress * angleSpread);
        nitroBar.Set(0, maxProgress);
    }

    private void Update()
    {
        if (car.NitroOn)
        {
            // The remaining share of this car's nitro is scaled by maxProgress; 1.5 of 3 seconds
            // with maxProgress 0.5 gives 0.25.
            currentProgress = Mathf.Clamp01(car.NitroCurrentTime / car.NitroMaxTime) * maxProgress;
            
            arrow.SetLocalEulerZ(arrowMinAngle + currentProgress * angleSpread);
            nitroBar.Set(0, currentProgress);
            // The trail fades out linearly below 0.1, so 0.05 gives alpha 0.5.
            arrowTrail.SetSpriteAlpha(currentProgress <= 0.1 ? currentProgress/0.1f : 1);
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
