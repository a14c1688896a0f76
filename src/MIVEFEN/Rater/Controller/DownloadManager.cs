/*
 * Fetches text for a WWW request on a temporary GameObject that runs a polling coroutine and
 * destroys itself when done. GetText reports failure at once when the device is offline. Otherwise
 * the coroutine passes the body, the request error or a timeout to one of the two callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MIVEFEN.Rater.Controller
{
    public class DownloadManager : MonoBehaviour
    {
        static string Tag = "[DownloadManager] ";

        public static void GetText(WWW request, Action<string> onSuccess, Action<string> onFailure)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onFailure("No internet");
                return;
            }

            var gameObj = new GameObject("DownloadManagerInstance");
            // Kept across scene loads so that a scene change does not cut the coroutine short.
            DontDestroyOnLoad(gameObj);
            var instance = gameObj.AddComponent<DownloadManager>();
            instance.StartCoroutine(instance.GetTextFromUrl(request, onSuccess, onFailure));
        }

        IEnumerator GetTextFromUrl(WWW request, Action<string> onSuccess, Action<string> onFailure)
        {
            // Waits one frame before polling starts.
            yield return null;

            float waitTime = 5f;
            float lastTime = Time.realtimeSinceStartup;

            // Disposes the request on every path out of the block.
            using (request)
            {
                // Allows about five seconds of real time, counted with realtimeSinceStartup and
                // checked about every tenth of a second; the loop exits only after the budget goes
                // below zero.
                while (!request.isDone && waitTime >= 0)
                {
                    waitTime -= Time.realtimeSinceStartup - lastTime;
                    lastTime = Time.realtimeSinceStartup;
                    yield return new WaitForSeconds(0.1f);
                }

                if (!request.isDone)
                {
                    Error("TimeOutError");
                    onFailure("Timed out");
                }
                else if (string.IsNullOrEmpty(request.error))
                {
                    onSuccess(request.text);
                }
                else
                {
                    Error(request.error);
                    onFailure(request.error);
                }
            }

            Destroy(this.gameObject);
        }

        private void Error(string msg)
        {
        }
    }
}
