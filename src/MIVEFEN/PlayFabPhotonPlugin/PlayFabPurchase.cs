/*
 * Validates a saved Google Play purchase receipt with PlayFab, then clears the saved receipt data.
 * ResendPurchase reads a receipt and signature from PlayerPrefs and passes them to
 * ValidateGooglePlayPurchase. That method checks access through PlayFabHelper before it sends the
 * request. The caller's success and failure callbacks travel with the request as a two-element
 * CustomData array, and the static result handlers unpack them. Both handlers blank the prefixed
 * receipt, signature and id keys whatever the outcome.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public static class PlayFabPurchase
    {        
        private static void Log(string text)
        {
            PlayFabHelper.Log(text, ScriptType.PlayFabPurchase);
        }

        public static void ResendPurchase()
        {
            Log("ResendPurchase");
            // An empty or absent receipt means nothing is pending, so no request is made.
            string gpJson = PlayerPrefs.GetString("gpJson", string.Empty);
            if (!string.IsNullOrEmpty(gpJson))
            {
                string gpSig = PlayerPrefs.GetString(PlayFabHelper.prefixPlayerPref + "gpSig", string.Empty);
                // With null callbacks the result handlers still clear the stored keys, but they
                // notify nobody.
                ValidateGooglePlayPurchase(gpJson, gpSig, null, null);
            }
        }

        private static void ValidateGooglePlayPurchase(string receiptJson, string signature, Action<ValidateGooglePlayPurchaseResult> OnSuccess, Error OnFail)
        {
            Log("ValidateGooglePlayPurchase");
            ErrorType error = PlayFabHelper.CheckAccess();
            if (error == ErrorType.None)
            {
                ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest
                {
                    ReceiptJson = receiptJson,
                    Signature = signature
                };
                PlayFabClientAPI.ValidateGooglePlayPurchase(request,
                    ValidateGooglePlayPurchaseSuccess,
                    ValidateGooglePlayPurchaseFail,
                    new object[] { OnSuccess, OnFail });
            }
            else
            {
                if (OnFail != null)
                {
                    // When access is refused the failure is reported at once with an empty
                    // message, and no request is sent.
                    OnFail(error, string.Empty);
                }
            }
        }

        static void ValidateGooglePlayPurchaseSuccess(ValidateGooglePlayPurchaseResult obj)
        {
            Log("ValidateGooglePlayPurchaseSuccess");
            PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + "gpJson", string.Empty);
            PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + "gpSig", string.Empty);
            PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + "id", string.Empty);
            object[] array = (object[])obj.CustomData;
            // If CustomData is missing or does not have exactly two items, the callback is
            // skipped, but the stored keys have already been cleared.
            if (array != null && array.Length == 2)
            {
                Action<ValidateGooglePlayPurchaseResult> OnSuccess = (Action<ValidateGooglePlayPurchaseResult>)array[0];
                if (OnSuccess != null)
                {
                    OnSuccess(obj);
                }
            }
        }

        static void ValidateGooglePlayPurchaseFail(PlayFabError obj)
        {
            Log("ValidateGooglePlayPurchaseFail - " + obj.ErrorMessage);
            PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + "gpJson", string.Empty);
            PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + "gpSig", string.Empty);
            PlayerPrefs.SetString(PlayFabHelper.prefixPlayerPref + "id", string.Empty);
            object[] array = (object[])obj.CustomData;
            if (array != null && array.Length == 2)
            {
                Error onFail = (Error)array[1];
                if (onFail != null)
                {
                    onFail(ErrorType.PlayFab, obj.ErrorMessage);
                }
            }
        }
    }
}
