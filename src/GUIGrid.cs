/*
 * Positions and sizes are given in whole cells of CellWidth by CellHeight pixels, in IMGUI
 * coordinates.
 */
using UnityEngine;

// Lays debug boxes and buttons out on a fixed grid of cells.
public static class GUIGrid
{
    public const int CellWidth = 100;
    public const int CellHeight = 60;

    static Rect GetRect(int x, int y, int width, int height)
    {
        // E.g. x=2, y=1, width=3, height=1 gives a rect at (200, 60) sized 300x60.
        return new Rect(x * CellWidth, y * CellHeight, width * CellWidth, height * CellHeight);
    }

    public static void Box(int x, int y, string text)
    {
        Box(x, y, 1, 1, text);
    }

    public static void Box(int x, int y, int width, int height, string text)
    {
        GUI.Box(GetRect(x, y, width, height), text);
    }

    public static bool Button(int x, int y, string text)
    {
        return GUI.Button(GetRect(x, y, 1, 1), text);
    }
}
