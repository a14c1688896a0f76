using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a row of items, one per id, and forwards item presses to a handler. SetItemActive
/// highlights the item with a given id. Create replaces any previous items.
/// </summary>
public class CompactList : MonoBehaviour
{
    public List<CompactListItem> items = new List<CompactListItem>();
    public UnityEngine.Object itemPrefab;
    private Action<string> onItemPressed;

    public void Create(string[] ids)
    {
        ClearExisting();

        for (int i = 0; i < ids.Length; i++)
        {
            var g = CreationHelper.SpawnLocal<CompactListItem>(itemPrefab, transform, default(Vector3));
            // Uses the spawned item's width; for example, 4 items of width 50 give startX = -100
            // and x positions -100, -50, 0 and 50.
            float startX = -ids.Length * g.width / 2;
            g.transform.SetLocalPositionX(startX + g.width * i);
            g.Setup(this, ids[i]);

            items.Add(g);
        }
    }

    public void ClearExisting()
    {
        if (items.Count > 0)
        {
            foreach (var item in items)
            {
                Destroy(item.gameObject);
            }

            items.Clear();
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetItemActive(string id)
    {
        foreach (var item in items)
        {
            // Every item is toggled, so an id with no match dims them all.
            item.Toggle(item.itemId == id);
        }
    }

    public void SetItemPressedAction(Action<string> onItemPressed)
    {
        this.onItemPressed = onItemPressed;
    }

    public void ItemPressed(string itemId)
    {
        // Presses before a handler is set are ignored.
        if (onItemPressed != null)
        {
            onItemPressed(itemId);
        }
    }
}
