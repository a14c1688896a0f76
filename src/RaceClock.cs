/*
 * Drives a race HUD clock from the simulated car: a needle angle from RPM, a three-digit speed, a
 * gear label with a slide animation, a shift-window bar and flashes when a shift is graded. SetCar
 * has to supply the car before Update reads it each frame. Update consumes the car's
 * shiftToDisplay by clearing it after use, so each graded shift is shown once. Colour and alpha
 * tweens fade the flashes away, and a repeating invoke blinks the wheelspin glow.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class RaceClock : MonoBehaviour
{
	public Transform arrow;
	public float arrowMinAngle;
	public float arrowMaxAngle;
	private float angleSpread;
	private float currentArrowSpeed;
	public TextMesh gearDisplay;
	private float targetRPM;
	private float currentRPM;
	private Car car;
	public TextMesh[] speedDisplays;
	public CircularColoredBar shiftBar;
	public ShiftDisplay shiftDisplay;
	public UnityEngine.Color[] inactiveColors;
	public UnityEngine.Color[] activeColors;
	public Color perfectColorFrom, perfectColorTo;
	private Color currentPerfectColor;

	public float arrowSpeed = 1f;
	/// <summary>
	/// Full scale of the needle. Angle is arrowMinAngle plus RPM / 9000 times angleSpread, so with
	/// angles -120 and 120 an RPM of 4500 points to 0.
	/// </summary>
	private float maxRPM = 9000f;
	private Color currentNonPerfectColor = new Color(0f, 0f, 0f, 0f);
	public GameObject wheelspinGlow;
	private bool wheelspinGlowEnabled;
	private Tweener colorTween;
	public SpriteRenderer arrowTrail;
	private Tweener arrowTrailTween;
	private bool useArrowSpeed = true;
	public float arrowSpeedTime = 1f;
	private Vector3 initialGearDisplayPos;
	public Transform perfectPointPivot;
	public Transform perfectPoint;

	private float shiftOffset;

	private int shiftBarGear;

	private void Awake()
	{
		angleSpread = arrowMaxAngle - arrowMinAngle;
		currentRPM = 0f;
		targetRPM = 0f;
		initialGearDisplayPos = gearDisplay.transform.localPosition;
	}

	public void SetCar(CarHolder carHolder)
	{
		car = carHolder.simCar;
		// tier is 1-based, so it is shifted down by one to index shiftOffsets.
		shiftOffset = GameData.instance.shiftOffsets[carHolder.tier - 1];

		RefreshShiftBar();

		gearDisplay.text = car.GearNum != 0 ? car.GearNum.ToString() : "N";
	}

	public void RaceStarted()
	{
		UseArrowSpeed();
	}

	public void GearShifted()
	{
		// A copy of the label slides 40 units down and is destroyed, while the real label jumps 40
		// up and slides back, both over 0.25 s.
		var gearTransform = gearDisplay.transform;
		var copy = Instantiate(gearDisplay.gameObject);
		copy.transform.parent = transform;
		copy.transform.localPosition = gearTransform.localPosition;
		gearTransform.SetLocalPositionY(initialGearDisplayPos.y + 40f);
		gearTransform.DOLocalMoveY(initialGearDisplayPos.y, 0.25f);
		copy.transform.DOLocalMoveY(initialGearDisplayPos.y - 40f, 0.25f).OnComplete(() =>
		{
			if (copy)
				Destroy(copy);
		});

		// Gear 0 is shown as "N".
		gearDisplay.text = car.GearNum != 0 ? car.GearNum.ToString() : "N";

		// The bar is rebuilt only when the gear differs from the one it was built for.
		if (shiftBarGear != car.GearNum)
		{
			RefreshShiftBar();
		}
	}

	private void Update()
	{
		targetRPM = car.RPM;
		if (useArrowSpeed)
		{
			// The needle lags the true RPM. currentArrowSpeed eases toward arrowSpeed at rate 2
			// below, and RefreshShiftBar drops it to a quarter, so the needle moves slowly right
			// after a gear change.
			currentRPM = Mathf.Lerp(currentRPM, targetRPM, Time.deltaTime * currentArrowSpeed);
		}
		else
		{
			currentRPM = targetRPM;
		}

		arrow.SetLocalEulerZ(arrowMinAngle + currentRPM / maxRPM * angleSpread);
		currentArrowSpeed = Mathf.Lerp(currentArrowSpeed, arrowSpeed, Time.deltaTime * 2f);
		SetSpeed(car.DisplaySpeed);

		// In top gear there is no further shift to grade, so the lights always show the VeryEarly
		// state.
		if (car.GearNum != car.MaxGear)
		{
			SetLights(car.CurrentPotentialShiftType);
		}
		else
		{
			SetLights(Car.ShiftType.VeryEarly);
		}

		if (car.shiftToDisplay.HasValue)
		{
			var type = car.shiftToDisplay.Value;
			ShowShiftText(type);
			AnimForShift(type);
			car.shiftToDisplay = null;
		}

		// While wheelspin lasts, the glow is toggled every 0.1 s. When it stops, the invoke is
		// cancelled and the glow is hidden.
		if (car.HasWheelspin)
		{
			if (!wheelspinGlowEnabled)
			{
				this.InvokeRepeating(ToggleWheelspinGlow, 0.001f, 0.1f);
				wheelspinGlowEnabled = true;
			}
		}
		else if(wheelspinGlowEnabled)
		{
			this.CancelInvoke(ToggleWheelspinGlow);
			wheelspinGlow.SetActive(false);
			wheelspinGlowEnabled = false;
		}

		// sin(t·5)/2 + 0.5 sweeps 0..1, so the colour pulses between the two ends about every 1.26
		// s.
		currentPerfectColor = Color.Lerp(perfectColorFrom, perfectColorTo,
			(Mathf.Sin(Time.time * 5f) / 2f + 0.5f));
	}

	public void UseArrowSpeed()
	{
		useArrowSpeed = true;
	}

	public void ForceRefreshArrow()
	{
		currentRPM = targetRPM;
		arrow.SetLocalEulerZ(arrowMinAngle + currentRPM / maxRPM * angleSpread);
	}

	private void ToggleWheelspinGlow()
	{
		wheelspinGlow.SetActive(!wheelspinGlow.activeSelf);
	}

	private void RefreshShiftBar()
	{
		CarGear gear = car.CurrentGear;
		if (car.GearNum == car.MaxGear)
		{
			// In top gear the two middle bounds sit at the very end of the 0..1 range.
			shiftBar.Set(0f, 0.9998f, 0.9999f, 1f);
		}
		else
		{
			// The window is the perfect RPM span as a fraction of maxRPM plus the tier offset,
			// clamped. For example, 6300 gives 0.7, and an offset of 0.05 makes it 0.75. The pivot
			// uses the span's midpoint without the offset.
			shiftBar.Set(0f, Mathf.Clamp01(gear.perfectRPM.ToFloat() / maxRPM + shiftOffset),
				Mathf.Clamp01(gear.perfectMaxRPM.ToFloat() / maxRPM + shiftOffset), 1f);
			perfectPointPivot.SetLocalEulerZ(arrowMinAngle +
			                                (gear.perfectMaxRPM.ToFloat() + gear.perfectRPM.ToFloat()) / 2f /
			                                maxRPM * angleSpread);
		}
		shiftBarGear = car.GearNum;
		currentArrowSpeed = arrowSpeed / 4f;
	}


	/// <summary>
	/// Splits the speed into digits, so 123 gives 1, 2, 3. At 1000 or more the first display shows
	/// two digits, for example 12 for 1234.
	/// </summary>
	private void SetSpeed(int speed)
	{
		speedDisplays[0].text = (speed / 100).ToString();
		speedDisplays[1].text = ((speed % 100) / 10).ToString();
		speedDisplays[2].text = (speed % 10).ToString();
	}

	/// <summary>
	/// Good and Perfect share the same text. Any other value throws.
	/// </summary>
	private void ShowShiftText(Car.ShiftType shiftType)
	{
		switch (shiftType)
		{
			case Car.ShiftType.VeryEarly:
			case Car.ShiftType.Early:
				shiftDisplay.PlayEarly();
				break;
			case Car.ShiftType.Good:
			case Car.ShiftType.Perfect:
				shiftDisplay.PlayPerfect();
				break;
			case Car.ShiftType.Late:
				shiftDisplay.PlayLate();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// The outer sections use the fading flash colour. The middle shows a steady activeColors[1] on
	/// Perfect and the pulsing colour otherwise.
	/// </summary>
	private void SetLights(Car.ShiftType shiftType)
	{
		if (shiftType == Car.ShiftType.Perfect)
		{
			shiftBar.SetColors(currentNonPerfectColor, activeColors[1], currentNonPerfectColor);
		}
		else
		{
			shiftBar.SetColors(currentNonPerfectColor, currentPerfectColor, currentNonPerfectColor);
		}
	}

	private void AnimForShift(Car.ShiftType shiftType)
	{
		if (shiftType == Car.ShiftType.Late)
		{
			currentNonPerfectColor = activeColors[2];
		}
		else if(shiftType == Car.ShiftType.Perfect)
		{
			currentNonPerfectColor = activeColors[1];
		}
		else
		{
			currentNonPerfectColor = activeColors[0];
		}

		// Any running fade is killed first, so the new flash fades to transparent over 2 s without
		// another tween fighting it.
		if (colorTween != null && colorTween.IsActive() && colorTween.IsPlaying()) colorTween.Kill();
		var colorFrom = currentNonPerfectColor;
		var colorTo = new Color(0f, 0f, 0f, 0f);
		colorTween = DOTween.To(x =>
		{
			currentNonPerfectColor = Color.Lerp(colorFrom, colorTo, x);
		}, 0f, 1f, 2f);

		arrowTrail.color = Color.white;
		if (arrowTrailTween != null && arrowTrailTween.IsActive() && arrowTrailTween.IsPlaying()) arrowTrailTween.Kill();
		// The needle trail is reset to white, then fades its alpha to 0 over 1 s.
		arrowTrailTween = DOTween.ToAlpha(() => arrowTrail.color, x => arrowTrail.color = x, 0f, 1f);
	}

	public void TutorialShiftedTooFast()
	{
		// Disabling stops Update, so these tutorial colours stay until TutorialNoticeEnded enables
		// the clock again.
		enabled = false;

		shiftBar.SetColors(inactiveColors[0], activeColors[1], inactiveColors[2]);
	}

	public void TutorialNoticeEnded()
	{
		enabled = true;
	}
}
