/*
 * Endless horizontal scroll built on HorizontalScrollList. Each frame speed decays, faster while
 * the list is held, and moves currentCoord. The movement since the last rebalance is added up.
 * Once it passes three quarters of a slot (element length plus offset), the item at one end jumps
 * by the full list length to the other end, and both end indices rotate.
 */
using UnityEngine;

public class CyclicHorizontalList : HorizontalScrollList
{
    int rightElementIndex;
    int leftElementIndex;
    float moveSinceBalance;
    float lastCoord;

    // Update is called once per frame
    void Update()
    {
        if (!isHeld)
        {
            speed *= 0.9f;
        }
        else
        {
            speed *= 0.7f;
        }

        currentCoord += speed;
        // Adds currentCoord minus lastCoord, which is this frame's speed.
        moveSinceBalance -= lastCoord - currentCoord;
        lastCoord = currentCoord;

        CheckForImbalance();

        ApplyMove();
    }

    public void BalanceList()
    {
        float length = GetLength();

        // Moves the upper half behind the start so items lie on both sides. With Count 5, items 3
        // and 4 shift left by the list length, leaving right index 2 and left index 3.
        for (int i = Count / 2 + 1; i < Count; i++)
        {
            MoveItemBy(items[i], -length);
        }

        rightElementIndex = Count / 2;
        leftElementIndex = Count / 2 + 1;
    }

    void CheckForImbalance()
    {
        // Loops so that one fast frame can recycle several items; each pass removes one slot,
        // until the remainder is within 0.75 slot.
        while (Mathf.Abs(moveSinceBalance) > (elementLength + offset) * 0.75f)
        {
            if (moveSinceBalance >= 0)
            {
                MoveRightmostItemToLeftEnd();
                moveSinceBalance -= elementLength + offset;
            }
            else
            {
                MoveLeftmostItemToRightEnd();
                moveSinceBalance += elementLength + offset;
            }
        }
    }

    void MoveRightmostItemToLeftEnd()
    {
        MoveItemBy(items[rightElementIndex], -GetLength());

        rightElementIndex--;
        // End indices wrap around Count, so they always point into items.
        if (rightElementIndex < 0) rightElementIndex = Count - 1;

        leftElementIndex--;
        if (leftElementIndex < 0) leftElementIndex = Count - 1;
    }

    void MoveLeftmostItemToRightEnd()
    {
        MoveItemBy(items[leftElementIndex], GetLength());

        rightElementIndex++;
        if (rightElementIndex >= Count) rightElementIndex = 0;

        leftElementIndex++;
        if (leftElementIndex >= Count) leftElementIndex = 0;
    }

    void MoveItemBy(Transform item, float amount)
    {
        item.SetLocalPositionX(item.localPosition.x + amount);
    }
}
