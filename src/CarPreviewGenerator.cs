/*
 * Queues car preview requests and renders each car into its own RenderTexture, one request at a
 * time. Generate adds a request and calls Refresh, and Refresh starts the MainLoop coroutine only
 * when no loop is already running. MainLoop takes the head of the list and runs the Generate
 * coroutine, which spawns the model, waits a frame, renders the camera into a new texture and
 * waits again. It then passes the texture to the callback, destroys the model and removes the
 * request. CancelGenerating drops a queued request; if that request is the one in progress, it
 * first stops the loop and frees its texture and model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarPreviewGenerator : MonoBehaviour
{
    private string GetTag()
    {
        return "[CarPreviewGenerator] ";
    }

    [Serializable]
    public class PreviewRequest
    {
        public CarDescriptor descriptor;
        public RenderTexture renderTexture;
        public Action<RenderTexture> completionCallback;
    }

    [SerializeField]
    private Camera cam;

    [SerializeField]
    private Transform spawnPoint;

    /// <summary>
    /// Works as a first-in, first-out queue: the request being rendered stays at index 0 until it
    /// has finished, so a cancel can still find it.
    /// </summary>
    [SerializeField, ReadOnly]
    private List<PreviewRequest> requests = new List<PreviewRequest>();
    [SerializeField, ReadOnly]
    private bool isGenerating;
    private GameObject model;
    public int rtSizeX;
    public int rtSizeY;

    private PreviewRequest currRequest;

    /// <summary>
    /// The object is activated first because Unity cannot start a coroutine on an inactive
    /// GameObject, and Refresh starts one.
    /// </summary>
    public void Generate(CarDescriptor carDescriptor, Action<RenderTexture> completionCallback)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        requests.Add(new PreviewRequest()
        {
            descriptor = carDescriptor,
            completionCallback = completionCallback
        });
        Refresh();
    }

    public void CancelGenerating(CarDescriptor carDescriptor)
    {
        // Matches by descriptor equality and takes only the first match, so a descriptor queued
        // twice needs two cancels.
        var request = requests.Find(r => r.descriptor == carDescriptor);
        if (request != null)
        {
            if (currRequest == request)
            {
                // StopAllCoroutines also ends MainLoop and resets isGenerating, so the Refresh
                // below starts a fresh loop for whatever is still queued.
                StopGenerating();
            }

            requests.Remove(request);
            Refresh();
        }
    }

    private IEnumerator MainLoop()
    {
        while (requests.Count > 0)
        {
            isGenerating = true;

            currRequest = requests[0];

            yield return StartCoroutine(Generate(currRequest));
            if (currRequest.completionCallback != null)
            {
                // The texture is handed to the callback and never released here, so from this
                // point its owner is the receiver.
                currRequest.completionCallback(currRequest.renderTexture);
            }

            if (model)
            {
                Destroy(model);
            }

            // Destroy takes effect at the end of the frame, so this wait lets the old model go
            // before the next car spawns at the same point.
            yield return null;

            requests.Remove(currRequest);
            currRequest = null;
        }

        isGenerating = false;
    }

    /// <summary>
    /// Also stored in this.model so that MainLoop and CleanupStaleData can destroy it. The camera's
    /// target is set just before Render and cleared a frame later; a cancel in between is covered
    /// by CleanupStaleData.
    /// </summary>
    private IEnumerator Generate(PreviewRequest req)
    {
        var mRequest = CarManager.Instance.GetCar(req.descriptor.id);
        var model = CarModel.Spawn(mRequest.modelId);
        this.model = model.gameObject;
        model.Setup(req.descriptor, false);
        model.SetForMenu();
        model.ForceFlaresVisible();
        model.transform.parent = spawnPoint;
        model.transform.ResetLocal();

        yield return null;
        // A new texture is made for each request, sized rtSizeX by rtSizeY with a 16-bit depth
        // buffer.
        req.renderTexture = CreateNewRenderTexture();
        cam.targetTexture = req.renderTexture;
        cam.Render();
        yield return null;
        cam.targetTexture = null;
    }

    public void Refresh()
    {
        StartGenerating();
    }

    private void StartGenerating()
    {
        // This guard keeps a second MainLoop from running over the same list.
        if (isGenerating)
        {
            return;
        }

        if (requests.Count > 0)
        {
            StartCoroutine(MainLoop());
        }
    }

    private void StopGenerating()
    {
        StopAllCoroutines();
        CleanupStaleData();
        isGenerating = false;
    }

    /// <summary>
    /// Only the in-progress request's texture is freed here; finished textures already belong to
    /// their callbacks. The camera is detached first so it does not keep drawing into a destroyed
    /// texture.
    /// </summary>
    private void CleanupStaleData()
    {
        if (currRequest != null && currRequest.renderTexture)
        {
            if (cam.targetTexture == currRequest.renderTexture)
            {
                cam.targetTexture = null;
            }
            currRequest.renderTexture.Release();
            currRequest.renderTexture.DiscardContents();
            Destroy(currRequest.renderTexture);
            currRequest.renderTexture = null;
        }

        if (model)
        {
            Destroy(model);
        }
    }

    private RenderTexture CreateNewRenderTexture()
    {
        return new RenderTexture(rtSizeX, rtSizeY, 16);
    }
}
