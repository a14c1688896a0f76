/*
 * Lays child transforms out down one or more columns and keeps the roller's scroll bounds in line
 * with the content. Each slot acts as a moving cursor: AddElement puts an element at slot
 * elementCount % slots.Length and then moves that slot down by elementLength + offset. With two
 * slots, elements 0 and 1 sit side by side and element 2 goes under element 0. Init records the
 * slot start positions so Clear can rewind them.
 */
using System.Collections.Generic;
using UnityEngine;

public class VerticalScrollList : VerticalRoller
{
    public Transform[] slots;

    private Vector3[] initialSlotPositions;

    public float elementLength;

    public float offset;

    protected int elementCount;

    protected List<Transform> items = new List<Transform>();

    public override void Init()
    {
        base.Init();
        initialSlotPositions = new Vector3[slots.Length];
        for (int i = 0; i < slots.Length; i++)
        {
            initialSlotPositions[i] = slots[i].localPosition;
        }
    }

    public virtual void AddElement(Transform elementTF, float elementLength)
    {
        // The new length applies to this element and to every later one.
        this.elementLength = elementLength;
        AddElement(elementTF);
    }

    public virtual void AddElement(Transform elementTF)
    {
        elementTF.parent = tf;
        Transform transform = slots[elementCount % slots.Length];
        Vector3 localPosition = transform.localPosition;
        elementTF.localPosition = localPosition;
        transform.localPosition = ChangedPos(localPosition);
        items.Add(elementTF);
        elementCount++;
    }

    protected virtual Vector3 ChangedPos(Vector3 pos)
    {
        pos.y -= elementLength + offset;
        return pos;
    }

    public void FitBoundsToLength()
    {
        float length = GetLength();
        // Short content pins start and end together. Longer content gets a scroll span equal to
        // its overflow, so length 1000 with UIRange 300 puts start 400 below end.
        if (length < Device.UIRange * 2f)
        {
            end = -length / 2f + elementLength / 2f + offset;
            start = end;
        }
        else
        {
            end = (0f - Device.UIRange) + elementLength / 2f + offset;
            start = end - (length - 2f * Device.UIRange);
        }

        MoveToEnd();
    }

    public void RefreshEnd()
    {
        // Integer division gives the last element's row: 5 elements in 2 slots is row 2, so with
        // length 100 and offset 10 end becomes 230.
        end = (elementCount - 1) / slots.Length * (elementLength + offset) + offset;
    }

    public float GetLength()
    {
        // For example, 4 elements of length 100 with offset 10 measure 450.
        return elementCount * (elementLength + offset) + offset;
    }

    public void Clear()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].localPosition = initialSlotPositions[i];
        }

        foreach (Transform item in items)
        {
            Object.Destroy(item.gameObject);
        }

        items.Clear();
        elementCount = 0;
        MoveToStart();
    }
}
