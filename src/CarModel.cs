/*
 * Controls the visual model of one car: it spawns the car prefab, writes paint, decal and shader
 * values into its materials, and switches the car between menu and race presentation. SetForRace
 * puts one material instance, envMaterial, on every colorable renderer. After that, the color,
 * decal and flash methods write only to envMaterial, and Update animates its environment
 * reflection from the speed given to SetEnvSpeed. Animation goes through a spawned
 * CarModelAnimation, which calls TiltBody and MoveBodyTo. Nitro particles exist only after
 * SetForRace, and a part group spawned later in race mode can move them to its own slots.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CarModel : MonoBehaviour
{
    const string prefabPath = "Prefabs/";
    const string NitroPrefabPath = "NitroFlame";

    public Renderer[] colorableRenderers;
    public Transform frontWheelR;
    public Transform frontWheelL;
    public Transform backWheels;
    public Transform bodyGroup;
    public GameObject interior;
    public GameObject glass;
    public float wheelRotation;
    public Vector3 bodyTilt;
    /// <summary>
    /// A value of zero or below makes GetLength measure the mesh instead.
    /// </summary>
    public float length = -1f; // Default
    public Renderer blurRimR;
    public Renderer blurRimB;
    /// <summary>
    /// One instance shared by blurRimR and blurRimB, so the alpha set in RotateWheels fades both
    /// rims together.
    /// </summary>
    Material blurMaterial;
    public Transform frontWheelGroupR;
    public Transform frontWheelGroupL;

    public CarModelAnimation animData;

    // Env 
    Material envMaterial;
    /// <summary>
    /// Set by SetEnvSpeed; Update uses it to scroll the reflection and to scale _EnvSidePow.
    /// </summary>
    float envSpeed;
    /// <summary>
    /// Falls by envSpeed per second and drives both the reflection rotation and _EnvTimer.
    /// </summary>
    float envTimer;
    Material envCarWindowMaterial;
    /// <summary>
    /// True after SetForRace and false after SetForMenu; it gates Update and the nitro slot swap in
    /// SetExtraPartGroup.
    /// </summary>
    bool isRace;

    // Flares
    public Renderer[] flares;
    public Transform driver;

    public Renderer licenseRenderer;

    /// <summary>
    /// The material's own _EnvSidePow, saved before SetForRace zeroes it; Update scales it back up
    /// by speed.
    /// </summary>
    float baseEnvPower;

    public Renderer flareR;
    public float flareGameRotationR;
    public Renderer flareL;
    public float flareGameRotationL;

    public GameObject[] nitroEffectSlots;
    /// <summary>
    /// Stays null until SetForRace fills it, so EnableNitro and DisableNitro expect SetForRace to
    /// have run.
    /// </summary>
    List<ParticleSystem> nitroEffects = null;
    public Transform currentPartGroup;

    public bool unchangeableDecal;
    public Renderer matteRenderer;

    public Renderer[] wheelRenderers;
    Material wheelMaterial;

    string carId;
    /// <summary>
    /// Set only by Spawn; SetExtraPartGroup looks up part groups with it.
    /// </summary>
    string modelId;

    void Start()
    {
        SetupBlurMats();
        SetupWheelMats();
        SetupMatteMats();
    }

    /// <summary>
    /// Loads the prefab at "Prefabs/" plus the id at the origin, so id "7" loads "Prefabs/7".
    /// </summary>
    public static CarModel Spawn(string modelId)
    {
        CarModel model = CreationHelper.Spawn<CarModel>(prefabPath + modelId, Vector3.zero);
        model.modelId = modelId;
        return model;
    }

    public void Setup()
    {
        SetupAnims();
        DisconnectFlares();
    }

    public void Setup(CarColorPreset colorPreset, string decalId, bool withAnims = false)
    {
        SetColor(colorPreset);
        SetDecal(decalId);

        if (withAnims)
        {
            SetupAnims();
        }

        DisconnectFlares();
    }

    /// <summary>
    /// Flare materials are split before the colors, decal and part group are applied.
    /// </summary>
    public void Setup(CarDescriptor descriptor, bool withAnims = false)
    {
        if (withAnims)
        {
            SetupAnims();
        }
        
        DisconnectFlares();
        SetColor(descriptor.colorId);
        SetDecal(descriptor.decalId);
        SetDecalColor(descriptor.decalColorId);
        SetExtraPartGroup(descriptor.partGroupId);
    }

    /// <summary>
    /// Takes the right rim's material instance, hides it with alpha 0 and gives the same instance
    /// to the back rim. Without blurRimR, blurMaterial stays null and RotateWheels never changes
    /// any alpha.
    /// </summary>
    void SetupBlurMats()
    {
        if (blurRimR)
        {
            blurMaterial = blurRimR.material;

            blurMaterial.SetAlpha(0f);

            if (blurRimB)
            {
                blurRimB.material = blurMaterial;
            }
        }

        if (blurMaterial)
        {
            SetShaderAtributes(blurMaterial);
        }
    }

    /// <summary>
    /// Copies the first wheel's material into a new Material and puts that one copy on every wheel
    /// renderer, so shader attributes are set only once. An empty array leaves the wheels
    /// unchanged.
    /// </summary>
    void SetupWheelMats()
    {
        if (wheelRenderers.Length > 0)
        {
            wheelMaterial = new Material(wheelRenderers[0].material);

            for (int i = 0; i < wheelRenderers.Length; i++)
            {
                wheelRenderers[i].material = wheelMaterial;
            }

            SetShaderAtributes(wheelMaterial);
        }
    }

    void SetupMatteMats()
    {
        if (matteRenderer)
        {
            SetShaderAtributes(matteRenderer.material);
        }
    }

    public void SetColor(int colorId)
    {
        SetColor(CarManager.Instance.GetColor(colorId));
    }

    /// <summary>
    /// Once SetForRace has shared envMaterial, one write reaches every colorable renderer; before
    /// that, each renderer's own instance is painted.
    /// </summary>
    public void SetColor(CarColorPreset colorPreset)
    {
        if (envMaterial)
        {
            SetColor(envMaterial, colorPreset);
        }
        else
        {
            for (int i = 0; i < colorableRenderers.Length; i++)
            {
                SetColor(colorableRenderers[i].material, colorPreset);
            }
        }
    }

    void SetColor(Material mat, CarColorPreset colorPreset)
    {
        mat.color = colorPreset.bodyColor;

        // The spec color is written only if the shader has the property.
        if (mat.HasProperty("_SpecColor"))
        {
            mat.SetColor("_SpecColor", colorPreset.specColor);
        }
    }

    public void SetDecalColor(int colorId)
    {
        SetDecalColor(CarManager.Instance.GetDecalColor(colorId));
    }

    public void SetDecalColor(Color color)
    {
        if (envMaterial)
        {
            SetDecalColor(envMaterial, color);
        }
        else
        {
            for (int i = 0; i < colorableRenderers.Length; i++)
            {
                SetDecalColor(colorableRenderers[i].material, color);
            }
        }
    }

    void SetDecalColor(Material mat, Color color)
    {
        if (mat.HasProperty("_DecalColor"))
        {
            mat.SetColor("_DecalColor", color);
        }
    }

    /// <summary>
    /// When the id resolves to no decal data, tex stays null and _Decal is cleared.
    /// </summary>
    public void SetDecal(string decalId)
    {
        if (unchangeableDecal) return;

        Texture2D tex = null;

        DecalData decalData = CarManager.Instance.GetDecal(decalId);
        if (decalData != null)
        {
            tex = decalData.GetTexture();

            if (decalData.HasTextureDefined() && !tex)
            {
            }
        }

        if (envMaterial)
        {
            SetDecal(envMaterial, tex);
        }
        else
        {
            foreach (var rend in colorableRenderers)
            {
                SetDecal(rend.material, tex);
            }
        }
    }

    void SetDecal(Material mat, Texture2D tex)
    {
        if (mat.HasProperty("_Decal"))
        {
            mat.SetTexture("_Decal", tex);
        }
    }

    /// <summary>
    /// Hides the interior, gives the glass the race window material, then turns the first colorable
    /// material into the shared env material with the race paint shader. Tiers 1 to 5 choose the
    /// environment textures, and any other tier keeps the env_vegas and ref_vegas defaults.
    /// </summary>
    public void SetForRace(int tier)
    {
        if (interior)
        {
            interior.gameObject.SetActive(false);
        }

        if (glass)
        {
            glass.GetComponent<Renderer>().material = Resources.Load<Material>("CarWindowsRace");
            envCarWindowMaterial = glass.GetComponent<Renderer>().material;
        }

        if (colorableRenderers.Length > 0)
        {
            envMaterial = colorableRenderers[0].material;
            envMaterial.shader = Shader.Find("Cars/Car Paint Game");

            string envPath = "MapSpecificTextures/env_vegas";
            string refPath = "MapSpecificTextures/ref_vegas";
            switch (tier)
            {
                case 1:
                    envPath = "MapSpecificTextures/env_factory";
                    refPath = "MapSpecificTextures/ref_factory";
                    break;
                case 2:
                    envPath = "MapSpecificTextures/env_ghetto";
                    refPath = "MapSpecificTextures/ref_ghetto";
                    break;
                case 3:
                    envPath = "MapSpecificTextures/env_highway";
                    refPath = "MapSpecificTextures/ref_highway";
                    break;
                case 4:
                    envPath = "MapSpecificTextures/env_chinatown";
                    refPath = "MapSpecificTextures/ref_chinatown";
                    break;
                case 5:
                    envPath = "MapSpecificTextures/env_vegas";
                    refPath = "MapSpecificTextures/ref_vegas";
                    break;
            }

            Texture2D envSideTex = Resources.Load<Texture2D>(envPath);
            Cubemap refCubeTex = Resources.Load<Cubemap>(refPath);

            envMaterial.SetTexture("_EnvSide", envSideTex);
            envMaterial.SetTextureScale("_EnvSide", new Vector2(.1f, 1f));
            envMaterial.SetTexture("_Cube", refCubeTex);

            if (envCarWindowMaterial)
            {
                envCarWindowMaterial.SetTexture("_EnvSide", envSideTex);
                envCarWindowMaterial.SetTextureScale("_EnvSide", new Vector2(.1f, 1f));
                envCarWindowMaterial.SetTexture("_Cube", refCubeTex);
            }

            // The base power is saved before zeroing, so the reflection starts hidden and Update
            // fades it in as envSpeed rises.
            baseEnvPower = envMaterial.GetFloat("_EnvSidePow");

            envMaterial.SetFloat("_EnvSidePow", 0f);
            if (envCarWindowMaterial)
            {
                envCarWindowMaterial.SetFloat("_EnvSidePow", 0f);
            }

            // Assigning sharedMaterial puts this single instance on all renderers, so later color,
            // decal and flash calls change every panel together.
            for (int i = 0; i < colorableRenderers.Length; i++)
            {
                colorableRenderers[i].sharedMaterial = envMaterial;
            }

            SetShaderAtributes(envMaterial);
        }

        flareR.transform.SetLocalEulerY(flareGameRotationR);
        flareL.transform.SetLocalEulerY(flareGameRotationL);

        EnableDriver();

        // With decent hardware, only flareR and flareL stay enabled. Otherwise every flare
        // renderer is turned off, and direct children named "flare" are deactivated; foreach over
        // a transform visits direct children only.
        bool hwDecent = Device.IsHardwareDecent();
        {
            foreach (Renderer r in flares)
            {
                if (!hwDecent || (r != flareR && r != flareL))
                {
                    r.enabled = false;
                }
            }

            if (!hwDecent)
            {
                foreach (Transform child in transform)
                {
                    if (child.name == "flare")
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
        }

        // Spawns one nitro particle system at the local origin of each slot with identity
        // rotation, so it takes on the slot's orientation.
        nitroEffects = new List<ParticleSystem>(nitroEffectSlots.Length);
        for (int i = 0; i < nitroEffectSlots.Length; i++)
        {
            Transform slot = nitroEffectSlots[i].transform;
            ParticleSystem ps = CreationHelper.SpawnLocal<ParticleSystem>(NitroPrefabPath, slot, Vector3.zero);
            ps.transform.localRotation = Quaternion.identity;
            nitroEffects.Add(ps);
        }

        isRace = true;
    }

    /// <summary>
    /// Turns both front wheel groups to a local Y of 30 degrees, hides the driver and reapplies
    /// global shader values to each colorable material.
    /// </summary>
    public void SetForMenu()
    {
        frontWheelGroupL.SetLocalEulerY(30f);
        frontWheelGroupR.SetLocalEulerY(30f);

        if (driver)
        {
            driver.gameObject.SetActive(false);
        }

        foreach (var rend in colorableRenderers)
        {
            SetShaderAtributes(rend.material);
        }

        isRace = false;
    }

    /// <summary>
    /// Copies the values from ShaderGlobalAttributes.instance into whichever of the three
    /// properties the material has; without an instance, nothing changes.
    /// </summary>
    void SetShaderAtributes(Material mat)
    {
        var atributes = ShaderGlobalAttributes.instance;

        if (!atributes)
        {
            return;
        }

        if (mat.HasProperty(atributes.SceneMatteBrightness))
        {
            mat.SetFloat(atributes.SceneMatteBrightness, atributes.attribute1);
        }

        if (mat.HasProperty(atributes.FakeAO))
        {
            mat.SetFloat(atributes.FakeAO, atributes.attribute2);
        }

        if (mat.HasProperty(atributes.RimColor))
        {
            mat.SetColor(atributes.RimColor, atributes.color1);
        }
    }

    /// <summary>
    /// The current group is destroyed first, so a null or empty id just removes it.
    /// </summary>
    public void SetExtraPartGroup(string id)
    {
        if (currentPartGroup)
        {
            Destroy(currentPartGroup.gameObject);
        }

        if (string.IsNullOrEmpty(id))
        {
            return;
        }

        CarPartGroupData data = CarManager.Instance.GetPartGroupForModel(modelId, id);

        if (data != null)
        {
            currentPartGroup = CreationHelper.SpawnLocal<Transform>("PartGroups/" + data.path, bodyGroup, Vector3.zero);
            currentPartGroup.ResetLocal();

            // In race mode, a part group with a CarModelPartGroup component replaces the default
            // nitro effects with new ones spawned in its own slots. A group without that component
            // keeps the default effects.
            if (isRace && currentPartGroup)
            {
                CarModelPartGroup mpg = currentPartGroup.GetComponent<CarModelPartGroup>();

                if (mpg)
                {
                    // Block default eff's position
                    if (nitroEffectSlots.Length > 0)
                    {
                        for (int i = 0; i < nitroEffects.Count; i++)
                        {
                            Destroy(nitroEffects[i].gameObject);
                        }
                        nitroEffects.Clear();
                    }

                    for (int i = 0; i < mpg.nitroEffectSlots.Length; i++)
                    {
                        Transform slot = mpg.nitroEffectSlots[i].transform;
                        ParticleSystem ps = CreationHelper.SpawnLocal<ParticleSystem>(NitroPrefabPath, slot, Vector3.zero);
                        ps.transform.localRotation = Quaternion.identity;
                        nitroEffects.Add(ps);
                    }
                }
            }
        }
    }

    public void EnableDriver()
    {
        if (driver)
        {
            driver.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Moves the plate texture down 0.2 per tier above 1: tier 1 gives offset 0, tier 3 gives -0.4.
    /// </summary>
    public void SetPlate(int tier)
    {
        licenseRenderer.material.mainTextureOffset = new Vector2(0f, -(tier - 1) * .2f);
    }

    /// <summary>
    /// Spawns the animation helper as a child and binds it to this model; the Animate methods do
    /// nothing until this has run.
    /// </summary>
    void SetupAnims()
    {
        animData = CreationHelper.SpawnLocal<CarModelAnimation>("Prefabs/ModelAnimData", transform, Vector3.zero);

        if (animData)
        {
            animData.Init(this);
        }
    }

    /// <summary>
    /// An explicit positive length wins, then the Z size of the first colorable mesh's bounds, then
    /// 4.
    /// </summary>
    public float GetLength()
    {
        if (length > 0f)
        {
            return length;
        }

        if (colorableRenderers.Length > 0)
        {
            return colorableRenderers[0].GetComponent<MeshFilter>().sharedMesh.bounds.size.z;
        }

        return 4f;
    }

    /// <summary>
    /// Tweens the base, spec and decal colors to white over 0.2 seconds, then back to the colors
    /// captured at call time over another 0.2 seconds. The whole flash takes 0.4 seconds.
    /// </summary>
    void Flash()
    {
        float flashDur = .2f;
        float flashStay = .2f;

        if (envMaterial)
        {
            Material mat = envMaterial;
            Color origColor = mat.color;
            mat.DOColor(Color.white, flashDur);
            mat.DOColor(origColor, flashStay).SetDelay(flashDur);

            Color origSpecColor = mat.GetColor("_SpecColor");
            mat.DOColor(Color.white, "_SpecColor", flashDur);
            mat.DOColor(origSpecColor, "_SpecColor", flashStay).SetDelay(flashDur);

            Color origDecalColor = mat.GetColor("_DecalColor");
            mat.DOColor(Color.white, "_DecalColor", flashDur);
            mat.DOColor(origDecalColor, "_DecalColor", flashStay).SetDelay(flashDur);
        }
        else
        {
            for (int i = 0; i < colorableRenderers.Length; i++)
            {
                Material mat = colorableRenderers[i].material;
                Color origColor = mat.color;
                mat.DOColor(Color.white, flashDur);
                mat.DOColor(origColor, flashStay).SetDelay(flashDur);

                Color origSpecColor = mat.GetColor("_SpecColor");
                mat.DOColor(Color.white, "_SpecColor", flashDur);
                mat.DOColor(origSpecColor, "_SpecColor", flashStay).SetDelay(flashDur);

                Color origDecalColor = mat.GetColor("_DecalColor");
                mat.DOColor(Color.white, "_DecalColor", flashDur);
                mat.DOColor(origDecalColor, "_DecalColor", flashStay).SetDelay(flashDur);
            }
        }
    }

    /// <summary>
    /// The reflection turns about X by envTimer times 5 degrees, with a fixed Y of 180. Side power
    /// is clamp01(envSpeed/50) times the base power: envSpeed 25 gives half the base, 50 or more
    /// gives the full base, and 0 or less gives 0. _EnvTimer gets -envTimer/10, which grows while
    /// speed is positive.
    /// </summary>
    void Update()
    {
        if (isRace)
        {
            envTimer += Time.deltaTime * -envSpeed;

            // Rotation from center of car
            Quaternion rot = Quaternion.Euler(envTimer * 5, 180, 0);

            Matrix4x4 m;
            m = Matrix4x4.identity;
            m.SetTRS(Vector3.zero, rot, new Vector3(1f, 1f, 1f));

            float endSidePower = Mathf.Clamp01(envSpeed / 50) * baseEnvPower;

            if (envMaterial)
            {
                envMaterial.SetMatrix("_Rotation", m);
                envMaterial.SetFloat("_EnvTimer", -envTimer / 10);
                envMaterial.SetFloat("_EnvSidePow", endSidePower);
            }

            if (envCarWindowMaterial)
            {
                envCarWindowMaterial.SetMatrix("_Rotation", m);
                envCarWindowMaterial.SetFloat("_EnvTimer", -envTimer / 10);
                envCarWindowMaterial.SetFloat("_EnvSidePow", endSidePower);
            }
        }
    }

    void TiltBody()
    {
        bodyGroup.localEulerAngles = bodyTilt;
    }

    public void TiltBody(Vector3 tilt)
    {
        bodyGroup.localEulerAngles = tilt;
    }

    public void MoveBodyTo(float y)
    {
        bodyGroup.SetLocalPositionY(y);
    }

    /// <summary>
    /// With wheelspin, the speed argument is ignored and the rotation is 2777 times deltaTime,
    /// about 46.3 degrees at 60 fps. The blur alpha is clamp(rotation, 0, 70)/100, so a rotation of
    /// 35 gives 0.35, and the alpha never goes above 0.7.
    /// </summary>
    public void RotateWheels(float rotationSpeed, bool wheelspin)
    {
        wheelRotation = wheelspin ? 2777f * Time.deltaTime : rotationSpeed;
        RotateWheels();

        if (blurMaterial)
        {
            blurMaterial.SetAlpha(Mathf.Clamp(wheelRotation, 0f, 70f) / 100f);
        }
    }

    void RotateWheels()
    {
        frontWheelL.Rotate(wheelRotation, 0, 0);
        frontWheelR.Rotate(wheelRotation, 0, 0);
        backWheels.Rotate(wheelRotation, 0, 0);
    }

    public void SetEnvSpeed(float envSpeed)
    {
        this.envSpeed = envSpeed;
    }

    public void AnimateForRevUp(float rpmProgress)
    {
        if (animData)
        {
            animData.SetForRevUp(rpmProgress);
        }
    }

    public void AnimateForRevDown(float rpmProgress)
    {
        if (animData)
        {
            animData.SetForRevDown(rpmProgress);
        }
    }

    public void AnimateForStart()
    {
        if (animData)
        {
            animData.SetForStart();
            animData.EnableBobbing();
        }
    }

    public void AnimateForGearShift()
    {
        if (animData)
        {
            animData.SetForShift();
        }
    }

    /// <summary>
    /// Starting nitro also flashes the paint through AnimateForNitro.
    /// </summary>
    public void EnableNitro()
    {
        AnimateForNitro();
        foreach (ParticleSystem ps in nitroEffects)
        {
            ps.Play();
        }
    }

    public void DisableNitro()
    {
        foreach (ParticleSystem ps in nitroEffects)
        {
            ps.Stop();
        }
    }

    void AnimateForNitro()
    {
        if (animData)
        {
            animData.SetForNitro();
        }
        Flash();
    }

    public void EnableBodyBobbing()
    {
        if (animData)
        {
            animData.EnableBobbing();
        }
    }

    /// <summary>
    /// Every Setup overload calls this.
    /// </summary>
    public void DisconnectFlares()
    {
        foreach (Renderer r in flares)
        {
            Material mat = r.material; // Renderer.material creates a new instance of the material
            mat.name += "DC"; // Indicate the new instance
        }
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so flare children deactivated in
    /// SetForRace are not forced.
    /// </summary>
    public void ForceFlaresVisible()
    {
        CarFlare[] flares = GetComponentsInChildren<CarFlare>();
        foreach (var flare in flares)
        {
            flare.ForceVisible();
        }
    }

    /// <summary>
    /// Builds a log prefix from the object name, for example "[CarModel/Car] ".
    /// </summary>
    string GetTag()
    {
        return "[CarModel/" + name + "] ";
    }
}
