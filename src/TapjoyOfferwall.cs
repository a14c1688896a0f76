/*
 * Requests the Tapjoy offerwall placement and shows it as soon as content arrives, and writes the
 * outcome of each placement, video and currency callback into output as text. ShowOfferwall starts
 * the flow. The request-success handler shows offerwall content directly, and the content-ready
 * handler shows any placement whose content is available. All handlers hang off static Tapjoy
 * events that are attached in OnEnable and removed in OnDisable, so they run only while the
 * component is enabled. Purchase and reward requests are acknowledged, and nothing is granted
 * here.
 */
using UnityEngine;
using TapjoyUnity;

public class TapjoyOfferwall : MonoBehaviour
{
    public TJPlacement directPlayPlacement;
    public TJPlacement offerwallPlacement;
    public TJPlacement samplePlacement;

    public bool shouldPreload;
    public string samplePlacementName = "video_unit";
    /// <summary>
    /// Set true only when the placement named samplePlacementName reports content, and cleared when
    /// any placement is dismissed.
    /// </summary>
    public bool contentIsReadyForPlacement;

    /// <summary>
    /// Status text written by the handlers; nothing in this class reads it.
    /// </summary>
    public string output = string.Empty;

    //Events
    void OnEnable()
    {
        // TJPlacement Request Callbacks
        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TJPlacement.OnContentReady += HandlePlacementContentReady;
        TJPlacement.OnContentShow += HandlePlacementContentShow;
        TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
        TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
        TJPlacement.OnRewardRequest += HandleOnRewardRequest;
        TJPlacement.OnVideoStart += HandleVideoStart;
        TJPlacement.OnVideoError += HandleVideoError;
        TJPlacement.OnVideoComplete += HandleVideoComplete;

        // Currency Response Callbacks
        Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
        Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;
        Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
        Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
        Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
    }
    /// <summary>
    /// Removes exactly the handlers added in OnEnable. The events are static, so a handler left
    /// attached would keep firing after the component is disabled or destroyed.
    /// </summary>
    void OnDisable()
    {
        // TJPlacement
        TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
        TJPlacement.OnContentReady -= HandlePlacementContentReady;
        TJPlacement.OnContentShow -= HandlePlacementContentShow;
        TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
        TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
        TJPlacement.OnRewardRequest -= HandleOnRewardRequest;
        TJPlacement.OnVideoStart -= HandleVideoStart;
        TJPlacement.OnVideoError -= HandleVideoError;
        TJPlacement.OnVideoComplete -= HandleVideoComplete;

        // Currency Response
        Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse;
        Tapjoy.OnAwardCurrencyResponseFailure -= HandleAwardCurrencyResponseFailure;
        Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;
        Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
        Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
    }

    // Placements
    public void ShowOfferwall()
    {
        // A new placement object is created on each call and replaces the field. The result comes
        // back through the static request callbacks, not a return value.
        offerwallPlacement = TJPlacement.CreatePlacement("offerwall");
        offerwallPlacement.RequestContent();
    }

    public void HandlePlacementRequestSuccess(TJPlacement placement)
    {
        // Of placements that have content, the sample placement is only flagged as ready and the
        // offerwall is shown at once; any other name gets no action here.
        if (placement.IsContentAvailable())
        {
            if (placement.GetName() == samplePlacementName)
            {
                output = "Content available for " + placement.GetName();
                contentIsReadyForPlacement = true;
            }
            else if (placement.GetName() == "offerwall")
            {
                // We'll automatically show the Offerwall if content is available
                placement.ShowContent();
            }
        }
        else
            output = "No content available for " + placement.GetName();
    }

    /// <summary>
    /// Only the error text is recorded and nothing retries the request, so ShowOfferwall has to be
    /// called again.
    /// </summary>
    public void HandlePlacementRequestFailure(TJPlacement placement, string error)
    {
        output = "Request for " + placement.GetName() + " has failed because: " + error;
    }

    /// <summary>
    /// Unlike the request handler, this shows content for any placement name, not only the
    /// offerwall.
    /// </summary>
    public void HandlePlacementContentReady(TJPlacement placement)
    {
        output = "HandlePlacementContentReady";

        // When the content is ready, we'll show it immediately. 
        // You could also cache the placement for showing it later.
        if (placement.IsContentAvailable())
            placement.ShowContent();
    }

    public void HandlePlacementContentShow(TJPlacement placement)
    {
    }

    public void HandlePlacementContentDismiss(TJPlacement placement)
    {
        contentIsReadyForPlacement = false;

        output = "TJPlacement " + placement.GetName() + " has been dismissed";
    }

    void HandleOnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
    {
        // Inform Tapjoy that the request is completed
        request.Completed();
    }

    void HandleOnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
        // Inform Tapjoy that the request is completed
        request.Completed();
    }

    // Currency
    public void HandleAwardCurrencyResponse(string currencyName, int balance)
    {
        output = "Awarded Currency -- " + currencyName + " Balance: " + balance;

        // Tapjoy has available a default alert you can use to achieve a standardized messaging
        Tapjoy.ShowDefaultEarnedCurrencyAlert();
    }

    /// <summary>
    /// Award, balance and spend failures are ignored, and output keeps its previous text.
    /// </summary>
    public void HandleAwardCurrencyResponseFailure(string error)
    {
    }

    public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        output = currencyName + " Balance: " + balance;
    }

    public void HandleGetCurrencyBalanceResponseFailure(string error)
    {
    }

    /// <summary>
    /// Spend and balance responses write the same text, so output cannot tell them apart.
    /// </summary>
    public void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
        output = currencyName + " Balance: " + balance;
    }

    public void HandleSpendCurrencyResponseFailure(string error)
    {
    }

    /// <summary>
    /// This only updates output; TapjoyManager subscribes to the same event and does the crediting.
    /// </summary>
    public void HandleEarnedCurrency(string currencyName, int amount)
    {
        output = currencyName + " Earned: " + amount;
    }


    //Video Callbacks
    public void HandleVideoStart(TJPlacement placement)
    {
        //This method will be invoked when the video player is opened to display a video ad successfully.
    }

    public void HandleVideoError(TJPlacement placement, string message)
    {
        //This method will be invoked when a video ad cannot be played because of some error
    }

    public void HandleVideoComplete(TJPlacement placement)
    {
        //This method will be invoked when the video associated with the TJPlacement has completed playing and a reward can be granted to the user.
    }



    //Sample Unity App specific methods
    void ResetCurrencyLabel()
    {
        output = "Updating Currency...";
    }


    //OpenIAB Mock/Dummy Adapter just a sample rawresource: jsondata for SkuDetails used in GetDetails
    string getDummySkuDetails()
    {
        // Builds a fixed JSON object by concatenation. price_amount_micros is written unquoted as
        // the price times one million, while every other value is a quoted string.
        return "{\"title\":\"" + "TITLE" + "\",\"price\":\"" + "$3.33" + "\",\"type\":\"inapp\",\"description\":\"" + "DESC" + "\",\"price_amount_micros\":" + 3.33f * 1000000 + ",\"price_currency_code\":\"" + "USD" + "\",\"productId\":\"" + "3" + "\"}";
    }
    /// <summary>
    /// Always returns null, as does getDummyDataSignature.
    /// </summary>
    string getDummyPurchaseData()
    {
        //this is Inapp Purchase Data (provide here to compare) which you normally get when triggering IAP normally from NativeStore.Purchase(SkuDetails)
        return null;
    }
    string getDummyDataSignature()
    {
        return null;
    }

}
