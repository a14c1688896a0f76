/*
 * Base panel that shows and hides its own GameObject; Show and Hide both go through the virtual
 * SetActive, so overriding SetActive covers both.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
    public virtual void Show()
    {
        SetActive(true);
    }

    public virtual void Hide()
    {
        SetActive(false);
    }

    public virtual void SetActive(bool active)
    {
        base.gameObject.SetActive(active);
    }

    public virtual bool IsActive()
    {
        // activeSelf ignores parents, so this can return true while an inactive ancestor hides the
        // window.
        return base.gameObject.activeSelf;
    }
}
