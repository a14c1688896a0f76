/*
 * Horizontal scroller that pages between tiers. A drag moves only within changeTierThreshold of
 * the current tier, release decides whether to step one tier, and Update otherwise eases back to
 * that tier's position. Steps and finished slow rolls report 1-based tiers to MapPane.
 */
using UnityEngine;
using DG.Tweening;

//class where we cotnrol the position of tier data in our scroll view
public class MapTierList : HorizontalRoller
{
	public MapPane control;
    public Transform[] tiers;

    private Vector2 initialTouchPoint;

    public int currentElementIndex;

    public float elementWidth;
    public float changeTierThreshold;

    public void SetCurrentElement(int element) //position of tier we show
    {
        currentElementIndex = element;
    }

    public override void Pressed(Vector2 touchPoint)
    {
        base.Pressed(touchPoint);
        initialTouchPoint = touchPoint;
    }

    public override void Dragged(Vector2 touchPoint)
    { 
        if(reverse) speed -= (touchPoint.x - lastTouchPoint.x) * normalizeFactor;
        else speed += (touchPoint.x - lastTouchPoint.x) * normalizeFactor;

        currentCoord += (touchPoint.x - lastTouchPoint.x) * 2 * camScale / Screen.width * speedFactor;
        // Keeps a drag within changeTierThreshold either side of the current tier, so one gesture
        // moves at most one tier.
        currentCoord = Mathf.Clamp(currentCoord, GetCurrentElementPosition() - changeTierThreshold, GetCurrentElementPosition() + changeTierThreshold);

        lastTouchPoint = touchPoint;
    }

    public override void Released()
    {
        base.Released();

        float deltaX = (lastTouchPoint - initialTouchPoint).x * speedFactor;

        // Leftward drags (negative deltaX) step to the next tier and rightward drags to the
        // previous one; with threshold 150, deltaX -60 gives 160 > 150 and moves +1.
        if(Mathf.Abs(deltaX) + 100 > changeTierThreshold)
        {
            TierChanged(deltaX <= 0 ? 1 : -1);
        }
    }

    private void Update()
    {
        if(isHeld)
        { 
            //DO POSITION BOUNDS
            if(currentCoord > end) 
            {	
                currentCoord = end;
    			speed = 0;
            }
        	else if(currentCoord < start) 
            {
                currentCoord = start;
    			speed = 0;
    		}
        }
        else 
        {
            //snap to current element
            currentCoord = Mathf.Lerp(currentCoord, GetCurrentElementPosition(), 0.2f);
        }

        ApplyMove();
    }

    private void TierChanged(int change)
    {
        // At either end the index is clamped and MapPane is not told, so the display stays on the
        // edge tier.
        if(currentElementIndex + change < 0)
        {
            currentElementIndex = 0;
        }
        else if(currentElementIndex + change >= tiers.Length)
        {
            currentElementIndex = tiers.Length - 1;
        }
        else 
        {
            currentElementIndex += change;
            control.TierChanged(currentElementIndex + 1);
        }
    }

    public void ForceCurrentElementIndex(int elementIndex)
    {
        currentElementIndex = elementIndex;
        enabled = true;
    }
    
    private float GetCurrentElementPosition()
    {
        // Element 0 sits at end, and each next tier is elementWidth lower; end 0, width 20 and
        // index 2 give -40.
        return end - elementWidth * currentElementIndex;    
    }
                                     
    public void SnapToCurrentElement()
    {
        currentCoord = GetCurrentElementPosition();
    	ApplyMove();        
    }

    public void SlowRoll(int tier, float time)
    {
        // Disabling stops Update's easing from fighting the tween; ForceCurrentElementIndex,
        // reached through TierChanged when the roll ends, turns it back on.
        enabled = false;
        SetCurrentElement(tier);

        DOTween.To(SlowRollMove, currentCoord, end - elementWidth*tier, time).SetEase(Ease.InOutCubic).OnComplete(SlowRollEnd);
    }

    private void SlowRollMove(float coord)
    {
        currentCoord = coord;
        ApplyMove();   
    }

    private void SlowRollEnd()
    {
        // TierChanged runs first so MapPane's currentTierIndex is the rolled-to tier when
        // SlowRollFinished reads it.
        control.TierChanged(currentElementIndex + 1);
        control.SlowRollFinished();
    }
}
