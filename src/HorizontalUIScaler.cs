/*
 * Widens this object's x scale by Device.UIRange over designRatio at Awake. Below designRatio, it
 * narrows only if stretchBelowDesignRatio is set.
 */
using UnityEngine;

public class HorizontalUIScaler : MonoBehaviour {
  public float designRatio = 1.3333334f;
  public bool stretchBelowDesignRatio = true;

  void Awake() {
    Vector3 newScale = transform.localScale;

    float newRatio = Device.UIRange;

    if (newRatio < designRatio) {
      if (!stretchBelowDesignRatio) {
        newRatio = designRatio;
      }
    }

    newScale.x *= newRatio / designRatio;
    transform.localScale = newScale;
  }
}
