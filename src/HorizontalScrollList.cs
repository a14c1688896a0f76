/*
 * Lays out child transforms in a horizontal scroll strip and tracks which element is current while
 * the strip is dragged or coasting. Elements are dealt round-robin across the slots. Each slot's
 * local position works as a cursor that moves one element length plus offset for every element it
 * receives. After elements are added, FitBoundsToLength or RefreshEnd sets the scroll bounds. Each
 * move step then either updates the current index or eases the strip onto it. Clear restores the
 * slot cursors captured in InternalInit, so adding can start over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HorizontalScrollList : HorizontalRoller {
  public Transform[] slots;
  /// <summary>
  /// Slot cursor positions as they were at init; Clear copies them back.
  /// </summary>
  Vector3[] initialSlotPositions;

  [SerializeField] protected List<Transform> items = new List<Transform>();
  public float elementLength;
  public float offset;
  protected int currentElementIndex;

  public bool snapToElement = true;
  public float snapSpeedThreshold = 100;

  public Action<ButtonListItem.Type, string> onElementChange; // onElementChange(type, id)

  bool hasSwappedElementsThisTouch;

  private int ColumnCount {
    get {
      // Columns needed for all items, rounded up: 7 items over 3 slots gives 6 / 3 + 1 = 3. With
      // no items, integer division still gives 0 + 1, so one column.
      return (Count - 1) / slots.Length + 1;
    }
  }

  #region initializing
  protected override void InternalInit() {
    base.InternalInit();

    initialSlotPositions = new Vector3[slots.Length];
    for (int i = 0; i < slots.Length; i++) {
      initialSlotPositions[i] = slots[i].localPosition;
    }
  }

  public virtual void AddElement(Transform elementTF) {
    elementTF.parent = tf; 

    // The item count picks the slot, so items go to slots 0, 1, 2, 0 and so on; the chosen slot
    // then shifts right for its next item.
    Transform slot = slots[Count % slots.Length];

    Vector3 elementPos = slot.localPosition;

    elementTF.localPosition = elementPos;

    slot.localPosition = ChangedPos(elementPos);

    items.Add(elementTF);
  }
  #endregion

  #region main functions
  public int Count {
    get {
      return items.Count;
    }
  }

  protected virtual Vector3 ChangedPos(Vector3 pos) {
    pos.x += elementLength + offset;
    return pos;
  }

  /// <summary>
  /// Adjust the view coordinates to fit the container length.
  /// 
  /// Call this after all elements are added.
  /// </summary>
  public void FitBoundsToLength() {
    float length = GetLength();

    // The visible width is twice UIRange scaled by camScale. A shorter strip gets start equal to
    // end, so it cannot scroll. A longer one gets a range exactly as wide as the overflow.
    if (length < Device.UIRange * 2 * camScale) {
      //even the elements are shorter than the bounds we fit in
      end = -length / 2 + elementLength / 2 + offset;
      start = end;
    } else {
      end = -Device.UIRange * camScale + elementLength / 2 + offset;
      start = end - (length - 2 * Device.UIRange * camScale);
    }

    MoveToEnd();
  }

  public void RefreshEnd() {
    end = Mathf.Max(ColumnCount - 1, 0) * (elementLength + offset) + offset;
  }

  public void MoveBoundsBack() {
    start = -end;
    end = 0;
  }
  #endregion

  #region current element functions
  void RefreshCurrentElement() {
    if (Count > 1) {
      float curDist;

      // Here curDist is the distance to the element before the current one and prevDist the
      // distance to the current one, both wrapping around the ends. The index moves at most one
      // step per call, toward a neighbour that is closer than the current element.
      if (currentElementIndex > 0) {
        curDist = Mathf.Abs(GetElementCoord(currentElementIndex - 1) - currentCoord);
      } else {
        curDist = Mathf.Abs(GetElementCoord(Count - 1) - currentCoord);
      }

      float prevDist = Mathf.Abs(GetElementCoord(currentElementIndex) - currentCoord);

      float nextDist;

      if (currentElementIndex < Count - 1) {
        nextDist = Mathf.Abs(GetElementCoord(currentElementIndex + 1) - currentCoord);
      } else {
        nextDist = Mathf.Abs(GetElementCoord(0) - currentCoord);
      }

      if (curDist < prevDist) {
        AutoChangeCurrentElement(currentElementIndex - 1);
      }
      else if (nextDist < prevDist) {
        AutoChangeCurrentElement(currentElementIndex + 1);
      }
    }
  }

  public void ForceCurrentElement(int index, bool focus = false) {
    ChangeCurrentElement(index);
    if (focus) {
      FocusElement(index);
    }
  }

  public void ForceCurrentElement(Transform tf) {
    ChangeCurrentElement(
      Mathf.Clamp(items.IndexOf(tf), 0, items.Count - 1)
    );
  }

  public void ForceCurrentElement(Predicate<Transform> match, bool focus = false) {
    int i = items.FindIndex(match);

    if (i < 0) {
      i = 0;
    }

    ChangeCurrentElement(i);
    if (focus) {
      FocusElement(i);
      // With speed at zero, ApplyMove takes the snap branch once the strip is no longer held.
      speed = 0;
    }
  }

  protected virtual void AutoChangeCurrentElement(int newElement) {
    // Indices wrap, so -1 becomes Count - 1 and Count becomes 0. The callback reads a
    // ButtonListItem from the new item, so every item needs one.
    if (newElement < 0) {
      newElement += Count;
    }
    else if (newElement >= Count) {
      newElement -= Count;
    }

    ChangeCurrentElement(newElement);
    if (onElementChange != null) {
      ButtonListItem item = items[currentElementIndex].GetComponent<ButtonListItem>();
      onElementChange(item.type, item.itemId);
    }
  }

  void ChangeCurrentElement(int newElement) {
    currentElementIndex = newElement;
  }

  void SnapToCurrentElement() {
    // Each call covers 5% of the remaining gap, so a gap of 100 becomes 95, then 90.25, easing in
    // over frames.
    currentCoord = Mathf.Lerp(
      currentCoord,
      GetElementCoord(currentElementIndex),
      0.05f
    );
  }
  #endregion

  #region util functions
  protected override void ApplyMove() {
    base.ApplyMove();

    // While held, or while coasting at or above snapSpeedThreshold, only the current index follows
    // the position. Below the threshold, the strip is pulled onto the current element.
    if (snapToElement) {
      if (isHeld) {
        RefreshCurrentElement();
      }
      else {
        if (Mathf.Abs(speed) < snapSpeedThreshold) {
          SnapToCurrentElement();
        } else {
          RefreshCurrentElement();
        }
      }
    }
  }
  #endregion

  #region coordinate calcs
  public float GetLength() {
    return ColumnCount * (elementLength + offset) + offset;
  }

  public float GetElementCoord(int element) {
    if (Count <= 0) {
      return 0;
    }

    // An element's scroll coordinate is the negative of its local x; the index is not
    // range-checked.
    return -items[element].localPosition.x;
  }

  public void FocusElement(int index)
  {
      currentCoord = GetElementCoord(index);
      ApplyMove();
  }
  #endregion

  public void Clear() {
    currentElementIndex = 0;

    for (int i = 0; i < slots.Length; i++) {
      slots[i].localPosition = initialSlotPositions[i];
    }

    foreach (var item in items) {
      GameObject.Destroy(item.gameObject);
    }

    items.Clear();

    MoveToStart();
  }
}
