/*
 * Tilts a CarModel's body from a list of additive values. Slot 0 follows revving, and each start,
 * shift or nitro call appends a slot that a one-shot tween fills along its curve. LateUpdate adds
 * the clamped sum to the initial X tilt every frame. Bobbing loops a separate vertical offset.
 * Init must run first, because it creates slot 0 and captures the initial pose.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class CarModelAnimation : MonoBehaviour
{
    public CarModel carModel;

    public DataGroup rev;

    public DataGroup revInteria;
    Tweener revInteriaTween;

    public DataGroup start;
    public DataGroup shift;
    public DataGroup nitro;
    public DataGroup bodyBobbing;

    bool bobbingEnabled;

    Vector3 initialBodyTilt;
    Vector3 currentBodyTilt;
    float initialY;
    float currentY;

    List<float> vals = new List<float>();

    public float tiltMax;

    float lastRpm;
    bool wasRevvingUp;

    public void Init(CarModel carModel)
    {
        vals.Add(0f);

        this.carModel = carModel;
        initialBodyTilt = currentBodyTilt = carModel.bodyGroup.localEulerAngles;
        initialY = carModel.bodyGroup.localPosition.y;
    }

    public void SetForRevUp(float rpmProgress)
    {
        if (!wasRevvingUp)
        {
            if (revInteriaTween != null && revInteriaTween.IsActive())
            {
                revInteriaTween.Kill();
            }
        }

        // Moves slot 0 a fraction of 4 times deltaTime toward the target each frame; at a
        // deltaTime of 0.02, that covers 8 percent of the gap.
        vals[0] = Mathf.Lerp(vals[0], rev.ValueAt(rpmProgress), Time.deltaTime * 4);
        wasRevvingUp = true;
    }

    public void SetForRevDown(float rpmProgress)
    {
        if (wasRevvingUp)
        {
            if (revInteriaTween != null && revInteriaTween.IsActive())
            {
                revInteriaTween.Kill();
            }
            // When revving stops, slot 0 eases to zero over revInteria.time, using that group's
            // curve as the ease.
            revInteriaTween = DOTween.To((x) =>
            {
                vals[0] = x;
            }, vals[0], 0, revInteria.time).SetEase(revInteria.curve);

            wasRevvingUp = false;
        }
    }

    public void SetForStart()
    {
        // Appended slots are never removed, so after the tween ends the slot keeps
        // start.ValueAt(1) in the sum.
        vals.Add(0f);
        int valIndex = vals.Count - 1;

        DOTween.To((x) =>
        {
            vals[valIndex] = start.ValueAt(x);
        }, 0, 1f, start.time);

        DOTween.To((x) =>
        {
            vals[0] = x;
        }, vals[0], 0, rev.time).SetEase(Ease.InOutSine);
    }

    public void SetForNitro()
    {
        vals.Add(0f);
        int valIndex = vals.Count - 1;

        DOTween.To((x) =>
        {
            vals[valIndex] = nitro.ValueAt(x);
        }, 0, 1f, nitro.time);
    }

    public void SetForShift()
    {
        vals.Add(0f);
        int valIndex = vals.Count - 1;

        DOTween.To((x) =>
        {
            vals[valIndex] = shift.ValueAt(x);
        }, 0, 1f, shift.time);
    }

    void LateUpdate()
    {
        currentBodyTilt.x = initialBodyTilt.x + TotalVal();
        carModel.TiltBody(currentBodyTilt);
    }

    public void EnableBobbing()
    {
        if (!bobbingEnabled)
        {
            // Loops forever, and is tagged with this component so that OnDestroy can kill it.
            DOTween.To((x) =>
            {
                carModel.MoveBodyTo(initialY + bodyBobbing.ValueAt(x));
            }, 0, 1f, bodyBobbing.time).SetLoops(-1, LoopType.Restart).SetTarget(this);

            bobbingEnabled = true;
        }
    }

    void OnDestroy()
    {
        DOTween.Kill(this);
    }

    float TotalVal()
    {
        float total = 0f;

        for (int i = 0; i < vals.Count; i++)
        {
            total += vals[i];
        }

        // The sum is clamped on both sides: with a sum of 12 and a tiltMax of 8, the result is 8.
        return Mathf.Clamp(total, -tiltMax, tiltMax);
    }

    [Serializable]
    public class DataGroup
    {
        public AnimationCurve curve;
        public float time;
        public float amplitude;

        public float ValueAt(float progress)
        {
            // A curve value of 0.5 with an amplitude of 4 gives 2.
            return curve.Evaluate(progress) * amplitude;
        }
    }
}
