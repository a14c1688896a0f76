/*
 * Describes one popup button: its prefab variant, its label id, the action to run on press, and
 * whether the popup closes after the action runs.
 */
using System;

public class PopupButtonParams {
    public PopupButton.Variant variant;
    public Action action;
    public String labelId;
    public bool closeOnPress;

    public PopupButtonParams (PopupButton.Variant variant, Action action, bool closeOnPress, String labelId) {
        this.variant = variant;
        this.action = action;
        this.closeOnPress = closeOnPress;
        this.labelId = labelId;
    }
}
