/*
 * Lays out the top info bar each time Refresh is called, using the screen aspect. The space
 * between the two dividers is split into car, level and fuel sections. The groups, the inner
 * dividers, the colliders and the fuel background are then placed or sized to fit. The space right
 * of the end divider becomes the currency area, where the currency labels are placed and a short
 * or normal shop button is chosen.
 */
using UnityEngine;

public class InfoBarSpacer : MonoBehaviour {
  #region eq
  [SerializeField] private Transform startDivider;
  [SerializeField] private Transform endDivider;
  [SerializeField] private float minLength;
  #endregion

  #region car
  [SerializeField] private float carMinLength;
  [SerializeField] Transform carGroup;
  [SerializeField] BoxCollider carCollider;
  #endregion

  #region level
  [SerializeField] private Transform divider1;
  [SerializeField] private float levelMinLength;
  [SerializeField] private Transform levelGroup;
  #endregion

  #region fuel
  [SerializeField] private Transform divider2;
  [SerializeField] private float fuelMinLength;
  [SerializeField] private Transform fuelGroup;
  [SerializeField] private BoxCollider fuelCollider;
  [SerializeField] private Transform fuelBg;
  [SerializeField] private GameObject shortShopButton;
  [SerializeField] private float shortShopButtonLength;
  [SerializeField] private GameObject normalShopButton;
  [SerializeField] private float normalShopButtonLength;
  #endregion

  #region currency
  [SerializeField] private Transform cashCurrency;
  [SerializeField] private Transform premiumCurrency;
  [SerializeField] private Transform versusCurrency;
  [SerializeField] private float premiumCurrencyWidth;
  [SerializeField] private float versusCurrencyWidth;
  [SerializeField] private float currencyPadding;
  [SerializeField] private Transform currencyBG;
  [SerializeField] private BoxCollider currencyCollider;
  #endregion

  [SerializeField] private int cameraSize;

  [SerializeField] private float endDividerMaxRatioOffset;
  /// <summary>
  /// Guards the aspect-based end-divider shift, which adds to the current position and would pile
  /// up if applied on every Refresh.
  /// </summary>
  private bool dividerOffsetApplied;

  public void Refresh() {
    //Flooring positions is required to avoid 1 pixel difference
    UIFloatingElement floating = startDivider.GetComponent<UIFloatingElement>();
    if (floating) {
      floating.AdjustPosition();
    }
    floating = endDivider.GetComponent<UIFloatingElement>();
    if (floating) {
      floating.AdjustPosition();
    }

    if (!dividerOffsetApplied) {
      float applicableRatio = Mathf.Clamp(Device.ScreenAspectRaw, 1.34f, 1.5f);
      // Aspect is clamped to 1.34 to 1.5 and mapped linearly onto 0 to endDividerMaxRatioOffset;
      // 1.42 gives half the maximum.
      float offset = (applicableRatio - 1.34f) / (1.5f - 1.34f) * endDividerMaxRatioOffset;

      endDivider.SetLocalPositionX(
        endDivider.localPosition.x + offset
      );

      dividerOffsetApplied = true;
    }

    bool shortShop = Device.ScreenAspectRaw < 1.45f;

    shortShopButton.SetActive(shortShop);
    normalShopButton.SetActive(!shortShop);

    // Full bar extent in local units. The currency area is whatever lies to the right of the end
    // divider.
    float totalLength = Device.UIRange * cameraSize;

    float currencyWidth = totalLength - endDivider.localPosition.x;
    float eqLength = endDivider.localPosition.x - startDivider.localPosition.x;

    // Below minLength, nothing else in the layout is changed.
    if (eqLength < minLength) {
      return;
    }

    #region divider positions
    float carLength;
    float levelLength;
    float fuelLength;

    // This test holds when eqLength is at least three times carMinLength. Then the sections are
    // equal thirds. Otherwise car keeps its minimum and the rest is halved: carMinLength 100 and
    // eqLength 240 give 100, 70 and 70.
    if ((eqLength - carMinLength) / 2 >= carMinLength) {
      carLength = eqLength / 3;
      levelLength = eqLength / 3;
      fuelLength = eqLength / 3;
    }
    else {
      carLength = carMinLength;

      levelLength = (eqLength - carMinLength) / 2;
      fuelLength = (eqLength - carMinLength) / 2;
    }

    //car group
    float currentX = startDivider.localPosition.x + carLength / 2;
    carGroup.SetLocalPositionX(currentX);

    //divider 1
    currentX += carLength / 2;
    divider1.SetLocalPositionX(currentX);

    #region level group positions
    currentX += levelLength / 2;
    levelGroup.SetLocalPositionX(currentX);
    #endregion

    //divider 2
    currentX += levelLength / 2;
    divider2.SetLocalPositionX(currentX);

    #region fuel group positions
    currentX += fuelLength / 2;
    fuelGroup.SetLocalPositionX(currentX);
    #endregion
    #endregion

    #region colliders
    ChangeColliderSizeX(carCollider, carLength);

    ChangeColliderSizeX(fuelCollider, fuelLength);
    #endregion

    #region backgrounds
    // Scale 1 means exactly fuelMinLength; wider sections stretch proportionally.
    fuelBg.SetScaleX(fuelLength / fuelMinLength);
    #endregion

    #region currency
    currencyBG.SetScaleX(currencyWidth);

    ChangeColliderSizeX(currencyCollider, currencyWidth);

    // Currency items use negative x, so centring at -currencyWidth / 2 makes the collider span
    // -currencyWidth to 0.
    ChangeColliderCenterX(currencyCollider, -currencyWidth / 2);

    cashCurrency.SetLocalPositionX(-currencyWidth + currencyPadding);
    premiumCurrency.SetLocalPositionX(-currencyWidth + currencyPadding);

    float leftWidth = currencyPadding + premiumCurrencyWidth;
    float width = currencyWidth - (shortShop ? shortShopButtonLength : normalShopButtonLength) - leftWidth;

    // Centres the versus label in the gap between the premium label and the shop button. When the
    // label is wider than the gap, it sits flush at the gap's left edge.
    float xPos = -currencyWidth + leftWidth + Mathf.Max((width - versusCurrencyWidth) / 2, 0);
    versusCurrency.SetLocalPositionX(xPos);

    #endregion
  }

  void ChangeColliderSizeX(BoxCollider col, float newX) {
    Vector3 size = col.size;
    size.x = newX;
    col.size = size;
  }

  void ChangeColliderCenterX(BoxCollider col, float newX) {
    Vector3 center = col.center;
    center.x = newX;
    col.center = center;
  }

  string GetTag() {
    return TAG;
  }

  const string TAG = "[InfoBarSpacer] ";
}
