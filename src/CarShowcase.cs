/*
 * Shows one car model at a spawn point and lets the player orbit a camera pivot around it by
 * dragging. ShowCar gets the car's model id from CarManager, spawns it through CarModel, places it
 * under spawnPoint and moves the particle anchor according to the car's length. The SetCurrentCar
 * methods restyle the shown model and do nothing when there is none. Pressed, Dragged and Released
 * feed rotationSpeed, which Update turns each frame into the active pivot's angles, with clamping
 * and decay. SetForDealer and SetForCustomize swap the spawn pose and which pivot is active.
 * SetActive keeps the object active while any named holder wants it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarShowcase : MonoBehaviour
{
    private string GetTag()
    {
        return "[CarShowcase/" + gameObject.name + "] ";
    }

    public bool isFocused;
    /// <summary>
    /// Names of the callers that currently want the showcase visible; a name is stored at most
    /// once.
    /// </summary>
    private List<string> activeHolders = new List<string>();

    public Transform cameraPivot;
    public Transform cameraPivot2;
    public Transform currentCameraPivot;

    public float minCameraXRot = -15;
    public float maxCameraXRot = 15;
    public float minCameraYRot = -15;
    public float maxCameraYRot = 15;

    public float minCameraDistance;
    public float maxCameraDistance;
    public bool yRotClamped;

    private Vector2 lastTouchPosition;
    public float rotationSpeedFactor = 1f;
    public float rotationDrag = 0.99f;
    /// <summary>
    /// x drives the pivot's y angle and y drives its z angle, both in degrees per second, since
    /// Update multiplies them by deltaTime.
    /// </summary>
    public Vector2 rotationSpeed;
    private bool isHeld;

    public Transform spawnPoint;

    private CarModel model;
    public float defaultCarLength = 1f;
    private string currentCarId;

    public Transform particleAnchor;

    public Transform debugQuad;

    [Header("DealerSpawn")]
    public Vector3 dealerSpawnPosition;
    public Vector3 dealerSpawnEulers;

    [Header("CustomizeSpawn")]
    public Vector3 customizeSpawnPosition;
    public Vector3 customizeSpawnEulers;

    public void SetForDealer()
    {
        spawnPoint.localPosition = dealerSpawnPosition;
        spawnPoint.localEulerAngles = dealerSpawnEulers;
        // The previous pivot is switched off before the new one is switched on, so only one pivot
        // (and its camera) is active at a time.
        if (currentCameraPivot)
        {
            currentCameraPivot.gameObject.SetActive(false);
        }

        currentCameraPivot = cameraPivot2;
        currentCameraPivot.gameObject.SetActive(true);
    }


    public void SetForCustomize()
    {
        spawnPoint.localPosition = customizeSpawnPosition;
        spawnPoint.localEulerAngles = customizeSpawnEulers;
        if (currentCameraPivot)
        {
            currentCameraPivot.gameObject.SetActive(false);
        }

        currentCameraPivot = cameraPivot;
        currentCameraPivot.gameObject.SetActive(true);
    }

    public void ShowCar(CarDescriptor descriptor)
    {
        if (!descriptor.IsValid())
        {
            return;
        }

        var mRequest = CarManager.Instance.GetCar(descriptor.id);
        if (mRequest == null || string.IsNullOrEmpty(mRequest.modelId))
        {
            return;
        }

        // For the same car id the existing model is kept and only Setup runs again, so a colour or
        // decal change does not respawn the model.
        if (currentCarId != mRequest.id)
        {
            ClearModel();
            model = CarModel.Spawn(mRequest.modelId);
            currentCarId = mRequest.id;
        }

        model.Setup(descriptor, false);
        model.transform.parent = spawnPoint;
        model.transform.ResetLocal();
        model.SetForMenu();
        model.SetPlate(mRequest.tier);
        // The anchor's z is half the car's length minus 2.32 plus 0.3; for example, a length of
        // 4.6 gives 2.3 - 2.32 + 0.3 = 0.28.
        particleAnchor.SetLocalPositionZ((model.GetLength() / 2) - 2.32f + 0.3f);
    }

    /// <summary>
    /// Unlike the descriptor overload, this one always clears and respawns, even for the same car.
    /// If Spawn returns nothing, currentCarId is left null, so the colour-index and default-decal
    /// lookups have no car.
    /// </summary>
    public void ShowCar(string carId, int colorId = 0, string decalId = "1")
    {
        ClearModel();

        var mRequest = CarManager.Instance.GetCar(carId);
        if (mRequest != null && !string.IsNullOrEmpty(mRequest.modelId))
        {
            model = CarModel.Spawn(mRequest.modelId);
            if (model)
            {
                model.Setup(CarManager.Instance.GetColor(colorId), decalId, false);
                model.transform.parent = spawnPoint;
                model.transform.ResetLocal();
                model.SetForMenu();
                model.SetPlate(mRequest.tier);
                particleAnchor.SetLocalPositionZ((model.GetLength() / 2) - 2.32f + 0.3f);
                currentCarId = carId;
            }
            else
            {
                currentCarId = null;
            }
        }
    }

    public void ShowCurrentPlayerCar()
    {
        var currentPlayerCar = CarManager.Instance.CurrentPlayerCar;
        if (currentPlayerCar != null)
        {
            ShowCar(currentPlayerCar.carId, currentPlayerCar.currentColorId, currentPlayerCar.GetCurrentDecalId());

            // Setup in ShowCar takes only a colour and a decal, so the decal colour is applied
            // afterwards.
            SetCurrentCarDecalColorId(currentPlayerCar.currentDecalColorId);
        }
    }

    public void SetCurrentCarColorIndex(int colorIndex)
    {
        if (model)
        {
            // The index is looked up within the current car's colour set, while
            // SetCurrentCarColorId uses a colour id that does not depend on the car.
            model.SetColor(CarManager.Instance.GetColor(currentCarId, colorIndex));
        }
    }

    public void SetCurrentCarColorId(int colorId)
    {
        if (model)
        {
            model.SetColor(CarManager.Instance.GetColor(colorId));
        }
    }

    public void SetCurrentCarColor(CarColorPreset color)
    {
        if (model)
        {
            model.SetColor(color);
        }
    }

    public void SetCurrentCarDecalColorId(int colorId)
    {
        if (model)
        {
            model.SetDecalColor(CarManager.Instance.GetDecalColor(colorId));
        }
    }

    public void SetCurrentCarDecalColor(Color color)
    {
        if (model)
        {
            model.SetDecalColor(color);
        }
    }

    public void SetCurrentCarDecal(string id)
    {
        if (model)
        {
            model.SetDecal(id);
        }
    }

    public void SetCurrentCarDecalToDefault()
    {
        if (model)
        {
            var car = CarManager.Instance.GetCar(currentCarId);
            var decals = car.decals;
            // The default is the car's first listed decal; a car with no decals leaves the model
            // unchanged.
            if (decals.Length > 0)
            {
                model.SetDecal(decals[0].decalId);
            }
        }
    }

    public void SetCurrentCarPartGroupId(string carId, string id)
    {
        if (model)
        {
            model.SetExtraPartGroup(id);
        }
    }

    public void ClearModel()
    {
        if (model)
        {
            Destroy(model.gameObject);
            model = null;
            currentCarId = null;
            // Unloads assets that nothing references any more after the destroy, which lets the
            // old car's resources be freed.
            Resources.UnloadUnusedAssets();
        }
    }

    public void Pressed()
    {
        isHeld = true;
    }

    public void Dragged(Vector2 delta)
    {
        // Each drag frame adds to the speed rather than setting it, so a fast swipe over several
        // frames builds up momentum.
        rotationSpeed += delta * rotationSpeedFactor * Time.deltaTime;
    }

    public void Released()
    {
        isHeld = false;
    }

    void Update()
    {
        // Requires currentCameraPivot to be assigned. localEulerAngles come back in the range 0 to
        // 360, which is why the limits go through ClampAngle rather than Mathf.Clamp.
        Vector3 rot = currentCameraPivot.transform.localEulerAngles;

        rot.y += rotationSpeed.x * Time.deltaTime;
        if (yRotClamped)
        {
            rot.y = ClampAngle(rot.y, minCameraYRot, maxCameraYRot);
        }

        rot.z += rotationSpeed.y * Time.deltaTime;
        rot.z = ClampAngle(rot.z, minCameraXRot, maxCameraXRot);

        currentCameraPivot.transform.localEulerAngles = rot;

        // While the finger is down, the speed shrinks by 20% per frame so the car stops under it;
        // once released, rotationDrag (0.99 by default) lets it coast.
        float rot_drag = !isHeld ? rotationDrag : 0.80f;

        rotationSpeed *= rot_drag;

        if (!isHeld)
        {
            // When released, a slow yaw is pulled 6% per frame toward 5; with the default drag it
            // settles near x = 0.94 * 0.99 * x + 0.3, that is about 4.32. A small negative speed
            // is pulled to positive too.
            if (Mathf.Abs(rotationSpeed.x) < 5f)
            {
                rotationSpeed.x = Mathf.Lerp(rotationSpeed.x, 5f, 0.06f);
            }
        }
    }

    public void Focus()
    {
        isFocused = true;
    }

    public void Unfocus()
    {
        isFocused = false;
    }

    public Camera GetCurrentCamera()
    {
        return currentCameraPivot.GetComponentInChildren<Camera>();
    }

    public void ForceSetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetActive(string holderName, bool active)
    {
        if (active)
        {
            if (!activeHolders.Contains(holderName))
            {
                activeHolders.Add(holderName);
            }
        }
        else
        {
            activeHolders.Remove(holderName);
        }

        // The object stays active while at least one holder is registered; removing a name that
        // was never added only re-applies the current state.
        gameObject.SetActive(activeHolders.Count > 0);
    }

    /// <summary>
    /// Clamps angles on a 0 to 360 circle, so a range such as -15..15 that crosses 0 works. Each
    /// bound is checked by shifting values above 180 down by half a turn and flipping the
    /// comparison. With -15..15: 350 stays 350, 20 becomes 15, and 300 becomes 345 (the normalised
    /// min). The result is always in 0 to 360.
    /// </summary>
    float ClampAngle(float angle, float min, float max)
    {
        angle = Mathf.Repeat(angle, 360);
        min = Mathf.Repeat(min, 360);
        max = Mathf.Repeat(max, 360);
        bool inverse = false;
        var tmin = min;
        var tangle = angle;
        if (min > 180)
        {
            inverse = !inverse;
            tmin -= 180;
        }

        if (angle > 180)
        {
            inverse = !inverse;
            tangle -= 180;
        }

        var result = !inverse ? tangle > tmin : tangle < tmin;
        if (!result)
        {
            angle = min;
        }

        inverse = false;
        tangle = angle;
        var tmax = max;
        if (angle > 180)
        {
            inverse = !inverse;
            tangle -= 180;
        }

        if (max > 180)
        {
            inverse = !inverse;
            tmax -= 180;
        }

        result = !inverse ? tangle < tmax : tangle > tmax;
        if (!result)
        {
            angle = max;
        }

        return angle;
    }
}
