/*
 * Asks ADManager to show an ad whenever the pointer is pressed on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PressDownEvent : MonoBehaviour ,IPointerDownHandler{

    #region Interface Implementation

    public void OnPointerDown(PointerEventData eventData)
    {
        ADManager.ShowADOnAnyWhere();
    }

    #endregion

    void Start () {
    }

    void Update () {
    }
}
