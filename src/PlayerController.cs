/*
 * Moves a character controller from keyboard input, switches between a third-person and a
 * first-person camera, and shows a context action bar filled by scene objects. Trigger objects
 * call AddActions to fill button slots in order and RemoveActions to clear them. Holding the
 * Action button shows the bar and unlocks the cursor. Distance from the world origin beyond
 * electronicRange drives post-processing glitch effects, with strength taken from
 * electronicRangeCurve. The first-person camera is active whenever CameraHit's scroll distance is
 * at its minimum.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour {
    public CharacterController cc;
    public float forwardSpeed = 10f;
    public float backSpeed = 4f;
    public float rotSpeed = 180f;
    public float runSpeed = 2f;
    public float electronicRange;
    public float electronicMaxRange;

    public AnimationCurve electronicRangeCurve;
    public AnimationCurve aberrationNoiseCurve;
    public AnimationCurve colorNoiseCurve;

    public CameraHit ch;
    public float lookSpeed;
    public Vector2 maxRotation;
    public Camera mainCamera;
    public Camera fpCamera;
    public MouseLook m_MouseLook;
    public PostProcessingProfile ppp;

    public GameObject actionBar;
    public List<Button> actionButtons;
    public List<Text> actionTexts;

    public GameObject pressE;
    public GameObject scroll;

    public bool hasActions;

    /// <summary>
    /// Labels are the keys, so adding the same label twice between clears throws.
    /// </summary>
    Dictionary<string, System.Action> actions = new Dictionary<string, System.Action>();

    /// <summary>
    /// Index of the next free slot in actionButtons and actionTexts. RemoveActions resets it to 0.
    /// </summary>
    int actionIndex = 0;

    Quaternion startRot;

    bool fpMode;

    /// <summary>
    /// Set once the bar has been shown, which hides the press-E hint until actions are added or
    /// removed.
    /// </summary>
    bool pressed;

    // Use this for initialization
    void Start () {
        cc = GetComponent<CharacterController>();

        startRot = Camera.main.transform.localRotation;

        // At intensity 0 every random range is zero, so the settings start neutral: aberration 0,
        // contrast 1, saturation 1.
        ApplyElectronicGlitch(0);

        Locales.GetInstance();
        

        RemoveActions();

        m_MouseLook.Init(transform, fpCamera.transform);
    }

    // Update is called once per frame
    void Update () {
        m_MouseLook.LookRotation(transform, fpCamera.transform);

        scroll.SetActive(!ch.scrolled);
    }

    private void LateUpdate() {
        if (Input.GetButton("Action") && hasActions)
        {
            actionBar.SetActive(true);
            pressed = true;

            m_MouseLook.forcedUnlock = true;
        }
        else
        {
            actionBar.SetActive(false);

            // forcedUnlock marks that the bar was open. On release it is swapped for forcedLock
            // once.
            if (m_MouseLook.forcedUnlock)
            {
                m_MouseLook.forcedLock = true;
                m_MouseLook.forcedUnlock = false;
            }
        }

        // Exact equality works because CameraHit clamps wheelDist to this same minDist value.
        if (ch.wheelDist == ch.minDist)
        {
            mainCamera.gameObject.SetActive(false);
            fpCamera.gameObject.SetActive(true);
            fpMode = true;
        }
        else
        {
            // In third person the hidden first-person camera eases back toward startRot, ready for
            // the next switch.
            fpCamera.transform.localRotation = Quaternion.Slerp(fpCamera.transform.localRotation, startRot, lookSpeed * Time.deltaTime);
            mainCamera.gameObject.SetActive(true);
            fpCamera.gameObject.SetActive(false);
            fpMode = false;
        }

        pressE.SetActive(hasActions && !pressed);
    }

    void FixedUpdate () {
        Vector3 movement = Vector3.zero;
        float rot = 0;
        if (Input.GetButton("Vertical"))
        {
            float axis = Input.GetAxis("Vertical");

            if (axis < 0)
            {
                movement += transform.forward * backSpeed * axis;
            }
            else
            {
                movement += transform.forward * forwardSpeed * axis;
            }
        }

        if (Input.GetButton("Fire3"))
        {
            // Running scales only forward and back motion, because strafing is added afterwards.
            movement *= runSpeed;
        }

        if (Input.GetButton("Horizontal"))
        {
            movement += transform.right * backSpeed * Input.GetAxis("Horizontal");
        }

        // Gravity is added as a fixed velocity each step rather than accumulated, so the character
        // falls at constant speed.
        movement += Physics.gravity;

        cc.Move(movement * Time.deltaTime);
        transform.Rotate(0f, rot * Time.deltaTime, 0f, Space.Self);

        float dist = Vector3.Distance(Vector3.zero, transform.position);

        if (dist > electronicRange)
        {
            // The curve input is the distance past electronicRange divided by electronicMaxRange.
            // With range 100 and max 50, at distance 125 the curve is read at 0.5. Inside the
            // range the effect is not updated and keeps its last value.
            ApplyElectronicGlitch(electronicRangeCurve.Evaluate((dist - electronicRange) / electronicMaxRange));
        }

        m_MouseLook.UpdateCursorLock();
    }

    void ApplyElectronicGlitch(float inten)
    {
        ppp.chromaticAberration.settings = GetAberration(inten, aberrationNoiseCurve.Evaluate(inten) * 20);
        ppp.grain.settings = GetGrain(inten, 0.2f);
        ppp.colorGrading.settings = GetColorGrading(inten, 0.2f, colorNoiseCurve.Evaluate(inten) * 0.04f);
    }

    ChromaticAberrationModel.Settings GetAberration(float inten, float noise)
    {
        ChromaticAberrationModel.Settings c = new ChromaticAberrationModel.Settings();

        // Intensity is inten*10 plus a random offset within ±noise*inten, so it changes every
        // physics step. At inten 0 it is exactly 0.
        c.intensity = Random.Range(-noise * inten, noise * inten) + inten * 10;

        return c;
    }

    GrainModel.Settings GetGrain(float inten, float noise)
    {
        GrainModel.Settings c = new GrainModel.Settings();

        c.size = 0.3f;
        c.luminanceContribution = 1f;
        c.colored = true;
        c.intensity = Random.Range(-noise * inten, noise * inten) + inten * 1;

        return c;
    }

    ColorGradingModel.Settings GetColorGrading(float inten, float noise1, float noise2)
    {
        ColorGradingModel.Settings c = new ColorGradingModel.Settings();

        // Flat curves at 0.5 and identity curves from (0,0) to (1,1) leave hue, saturation and the
        // individual channels unshifted.
        c.curves.hueVShue = new ColorGradingCurve(AnimationCurve.Linear(0.5f, 0.5f, 0.5f, 0.5f), 0, false, Vector2.one);
        c.curves.hueVSsat = new ColorGradingCurve(AnimationCurve.Linear(0.5f, 0.5f, 0.5f, 0.5f), 0, false, Vector2.one);
        c.curves.lumVSsat = new ColorGradingCurve(AnimationCurve.Linear(0.5f, 0.5f, 0.5f, 0.5f), 0, false, Vector2.one);
        c.curves.satVSsat = new ColorGradingCurve(AnimationCurve.Linear(0.5f, 0.5f, 0.5f, 0.5f), 0, false, Vector2.one);
        c.curves.master = new ColorGradingCurve(AnimationCurve.Linear(0, 0, 1, 1), 0, false, Vector2.one);
        c.curves.red = new ColorGradingCurve(AnimationCurve.Linear(0, 0, 1, 1), 0, false, Vector2.one);
        c.curves.green = new ColorGradingCurve(AnimationCurve.Linear(0, 0, 1, 1), 0, false, Vector2.one);
        c.curves.blue = new ColorGradingCurve(AnimationCurve.Linear(0, 0, 1, 1), 0, false, Vector2.one);

        // Contrast rises and saturation falls with inten. At inten 0.5 with no noise, contrast is
        // 1.5 and saturation is 0.5.
        c.basic.contrast = Random.Range(-noise1 * inten, noise1 * inten) + inten * 1 + 1;
        c.basic.saturation = 1 - (Random.Range(-noise1 * inten, noise1 * inten) + inten * 1);

        // Each channel keeps only itself and loses about inten of its weight, with a separate
        // random term per channel.
        c.channelMixer.red = new Vector3(1 - (Random.Range(-noise2 * inten, noise2 * inten) + inten * 1), 0, 0);
        c.channelMixer.green = new Vector3(0, 1 - (Random.Range(-noise2 * inten, noise2 * inten) + inten * 1), 0);
        c.channelMixer.blue = new Vector3(0, 0, 1 - (Random.Range(-noise2 * inten, noise2 * inten) + inten * 1));

        return c;
    }

    public void AddActions(string label, System.Action action, bool enabled=true)
    {
        actions.Add(label, action);

        // Callers may add at most actionButtons.Count actions between clears.
        actionButtons[actionIndex].interactable = enabled;
        actionTexts[actionIndex].text = Locales.GetInstance().Translate(label);
        actionButtons[actionIndex].onClick.RemoveAllListeners();
        // Old listeners are removed first so a reused slot fires only the new action.
        actionButtons[actionIndex].onClick.AddListener(new UnityEngine.Events.UnityAction(action));

        actionIndex++;

        hasActions = true;
        pressed = false;
    }

    public void RemoveAction(string label) {
        if (actions.ContainsKey(label)) {
            // Only the dictionary entry is dropped. The button slot, hasActions and actionIndex
            // are left unchanged.
            actions.Remove(label);
        }
        pressed = false;
    }

    public void RemoveActions()
    {
        pressed = false;
        actions.Clear();
        for(int i = 0;i<actionButtons.Count;i++)
        {
            actionButtons[i].interactable = false;
            actionTexts[i].text = string.Empty;
            actionButtons[i].onClick.RemoveAllListeners();
        }
        actionIndex = 0;

        hasActions = false;
    }
}
