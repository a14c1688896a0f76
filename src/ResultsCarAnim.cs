/*
 * Stages and animates the cars shown behind the race results. Play and PlayForVersus read
 * Race.current, spawn the player's car (or a Daily race's override model) and any opponent car
 * into their boxes, and slide the opponent box away after a delay. Play also picks a random clip
 * set for a win or a loss and runs it on both boxes and on each spawned car. Every Animation it
 * starts is kept in currentAnims so ForceFinish can jump them to their last frame, and Clear
 * destroys the spawned cars. With no current race, a forfeit or a tutorial, the object is hidden
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ResultsCarAnim : MonoBehaviour
{
    public Camera cam;
    public GameObject playerBox;
    public GameObject opponentBox;

    public ResultsCarsVariant[] playerWonVariants;
    public ResultsCarsVariant[] opponentWonVariants;


    CarModel playerCarModel;
    CarModel opponentCarModel;

    Race currentRace;

    /// <summary>
    /// Every chosen clip is registered under this one name, so Play and ForceFinish address it the
    /// same way whichever variant was picked.
    /// </summary>
    const string STATIC_ANIM_NAME = "anim";

    public ImprovedAudioSource brakingSound;

    [SerializeField] Transform versusPlayerPosition;
    [SerializeField] Transform versusOpponentPosition;

    /// <summary>
    /// Set only by Play; PlayForVersus leaves it false, so ForceFinish does nothing after versus
    /// results.
    /// </summary>
    private bool isAnimated = false;

    /// <summary>
    /// Play registers all four clips of one set together on the two boxes and the two cars.
    /// </summary>
    [System.Serializable]
    public class ResultsCarsVariant
    {
        public AnimationClip playerAnim;
        public AnimationClip opponentAnim;
        public AnimationClip playerBoxAnim;
        public AnimationClip opponentBoxAnim;
    }

    List<Animation> currentAnims = new List<Animation> ();

    void SpawnCars ()
    {
        if (currentRace.RaceVariant == RaceVariant.Daily)
        {
            // Daily races show the race data's override model rather than the player's car, set up
            // without a descriptor or tier plate.
            playerCarModel = CarModel.Spawn ((currentRace.raceData as DailyRaceData).carModelOverride);

            if (playerCarModel)
            {
                playerCarModel.Setup ();
                playerCarModel.transform.parent = playerBox.transform;
                playerCarModel.transform.ResetLocal ();
                playerCarModel.EnableDriver ();
            }
        }
        else
        {
            playerCarModel = SpawnCar (currentRace.playerCarParams.GetDescriptor(), playerBox.transform);
        }

        // With no opponent, nothing is spawned into the opponent box.
        if (currentRace.opponent != null)
        {
            opponentCarModel = SpawnCar (currentRace.opponent.carParams.GetDescriptor(), opponentBox.transform);
        }
    }

    CarModel SpawnCar (CarDescriptor descriptor, Transform spawnPoint) 
    {
        // Returns null for an invalid descriptor, an unknown car or a car without a modelId; Play
        // tests each model before attaching animations.
        if (!descriptor.IsValid())
        {
            return null;
        }

        CarData carData = CarManager.Instance.GetCar (descriptor.id);

        if (carData == null || string.IsNullOrEmpty (carData.modelId))
        {
            return null;
        }

        CarModel carModel = CarModel.Spawn (carData.modelId);
        carModel.Setup (descriptor, withAnims: false);
        carModel.transform.parent = spawnPoint;
        carModel.transform.ResetLocal ();
        // The plate shows the car's tier.
        carModel.SetPlate (carData.tier);
        carModel.EnableDriver ();

        return carModel;
    }

    public void Play (float opponentExitDelay)
    {
        currentRace = Race.current;

        if (currentRace != null && !currentRace.forfeited && currentRace.RaceVariant != RaceVariant.Tutorial)
        {
            SetActive (true);
            SpawnCars ();

            bool playerWon = currentRace.HasPlayerWon ();
            ResultsCarsVariant animChoice;

            if (playerWon)
            {
                animChoice = playerWonVariants.GetRandom ();
            }
            else
            {
                animChoice = opponentWonVariants.GetRandom ();
            }

            // AddClip registers the chosen clip under the shared name and Play starts it by that
            // name; cars get a new Animation component each time.
            playerBox.GetComponent<Animation> ().AddClip (animChoice. playerBoxAnim, STATIC_ANIM_NAME);
            playerBox.GetComponent<Animation> ().Play (STATIC_ANIM_NAME);
            currentAnims.Add (playerBox.GetComponent<Animation> ());
            
            opponentBox.GetComponent<Animation> ().AddClip (animChoice. opponentBoxAnim, STATIC_ANIM_NAME);
            opponentBox.GetComponent<Animation> ().Play (STATIC_ANIM_NAME);
            currentAnims.Add (opponentBox.GetComponent<Animation> ());

            if (playerCarModel)
            {
                Animation playerAnimation = playerCarModel.gameObject.AddComponent<Animation> ();
                playerAnimation.AddClip (animChoice.playerAnim, STATIC_ANIM_NAME);
                playerAnimation.Play (STATIC_ANIM_NAME);
                currentAnims.Add (playerAnimation);
            }
           
            if (opponentCarModel)
            {
                Animation opponentAnimation = opponentCarModel.gameObject.AddComponent<Animation> ();
                opponentAnimation.AddClip (animChoice.opponentAnim, STATIC_ANIM_NAME);
                opponentAnimation.Play (STATIC_ANIM_NAME);
                currentAnims.Add (opponentAnimation);
            }

            // Tweens the box's local Y toward its current world Y minus 20 over one second,
            // starting after opponentExitDelay.
            opponentBox.transform.DOLocalMoveY (opponentBox.transform.position.y - 20f, 1f)
                .SetDelay (opponentExitDelay);

            isAnimated = true;
        }
        else
        {
            SetActive (false);
        }
    }

    public void PlayForVersus (float opponentExitDelay)
    {
        currentRace = Race.current;

        if (currentRace != null && !currentRace.forfeited && currentRace.RaceVariant != RaceVariant.Tutorial)
        {
            SetActive (true);
            SpawnCars ();

            playerBox.transform.position = versusPlayerPosition.position;
            opponentBox.transform.position = versusOpponentPosition.position;

            opponentBox.transform.DOLocalMoveY (opponentBox.transform.position.y - 20f, 1f)
                .SetDelay (opponentExitDelay);

            isAnimated = false;
        }
        else
        {
            SetActive (false);
        }
    }

    public void ForceFinish ()
    {
        if (isAnimated)
        {
            // Setting normalizedTime to 1 and sampling applies each clip's final pose at once;
            // disabling the component stops further playback.
            foreach (Animation each in currentAnims)
            {
                each[STATIC_ANIM_NAME].normalizedTime = 1f;
                each.Sample ();
                each.enabled = false;
            }

            // Cancels pending Invoke calls on this component; the DOTween move of the opponent box
            // is not affected.
            CancelInvoke ();
        }
    }

    // Animation Callbacks

    void PlayBrakingSound ()
    {
        // Reached by name from animation events, so renaming this method breaks clips that call
        // it.
        brakingSound.Play ();
    }

    public void Clear ()
    {
        // Unity's overloaded bool makes an unassigned or destroyed model test false, so a second
        // Clear skips it.
        if (playerCarModel)
            Destroy (playerCarModel.gameObject);
        
        if (opponentCarModel)
            Destroy (opponentCarModel.gameObject);

        // Emptying the list keeps ForceFinish from touching Animations on destroyed cars.
        currentAnims.Clear ();
    }

    public void SetActive (bool active)
    {
        this.gameObject.SetActive (active);
    }

    string GetTag ()
    {
        return "[ResultsCarAnim] ";
    }
}
