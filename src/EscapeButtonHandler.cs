/*
 * Sends each Escape key press to the most recently registered IEscapeBackable only, so the last
 * window shown closes first. The list is static, so registering works before Init, but presses are
 * read only once Init has spawned the handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class EscapeButtonHandler : MonoBehaviour
{
    private static EscapeButtonHandler instance;
    private static readonly List<IEscapeBackable> backables = new List<IEscapeBackable>();

    public static void Init()
    {
        if (!instance)
        {
            instance = CreationHelper.SpawnScriptInstance<EscapeButtonHandler>(PersistentAnchor.Get());
        }
    }

    public static void Register(IEscapeBackable backable)
    {
        // Removing first makes a repeat Register move the entry to the top instead of adding it
        // twice.
        backables.Remove(backable);
        backables.Add(backable);
    }

    public static void Deregister(IEscapeBackable backable)
    {
        backables.Remove(backable);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Drops destroyed Unity objects that never deregistered, so they cannot take the
            // press.
            backables.RemoveAll(b => b is Object && !(Object)b);
            if (backables.Count > 0)
            {
                backables[backables.Count - 1].EscapeButtonAction();
            }
        }
    }
}
