/*
 * Holds a picture and a car-name text for a race requirement, with entry points for a tier, a car
 * and a brand, and it can switch its own object on and off.
 */
using UnityEngine;

public class RaceRequirementDisplay : MonoBehaviour
{
    public SpriteRenderer pic;
    public TextMesh carNameDisplay;

    public void ShowTier(string tier)
    {

    }

    public void ShowCar(string carId)
    {

    }

    public void ShowBrand(string brandId)
    {

    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
