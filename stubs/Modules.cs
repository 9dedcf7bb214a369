// Stand-in for Unity's modules that src/ uses (UI, events, navigation, video, scenes,
// post-processing) and for Standard Assets' MouseLook, none of which can be had here.
// Each keeps and changes its values as its callers expect; nothing is drawn or played.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        // Calls the listeners as they stood when the call began, so that one may change the list.
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Text : Component
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.AI
{
    // Drives straight at its destination, and drops the path on arrival. A path asked for is
    // pending until it is found after the frame's updates, as Unity's navigation step runs then.
    public class NavMeshAgent : Component
    {
        public bool isStopped;
        public int avoidancePriority = 50;
        public float speed = 3.5f;
        public bool hasPath { get; private set; }
        public bool pathPending { get; private set; }

        Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            pathPending = true;
            return true;
        }

        void LateUpdate()
        {
            if (pathPending) hasPath = true;
            pathPending = false;
        }

        void Update()
        {
            if (!hasPath || isStopped) return;
            Vector3 gap = destination - transform.position;
            float step = speed * Time.deltaTime;
            if (gap.magnitude <= step)
            {
                transform.position = destination;
                hasPath = false;
            }
            else transform.position += gap.normalized * step;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component
    {
        public long frame;
        public ulong frameCount;

        // One frame further each update, until frame stands on the last one, frameCount - 1.
        void Update()
        {
            if (frame < (long)frameCount - 1) frame++;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The build index last asked for, -1 before any; the host reads it.
        public static int loadedScene = -1;

        public static void LoadScene(int sceneBuildIndex) => loadedScene = sceneBuildIndex;
    }
}

namespace UnityEngine.PostProcessing
{
    // Holds the effects' settings only.
    public class PostProcessingProfile
    {
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public GrainModel grain = new GrainModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    public class ChromaticAberrationModel
    {
        public Settings settings;

        public struct Settings
        {
            public float intensity;
        }
    }

    public class GrainModel
    {
        public Settings settings;

        public struct Settings
        {
            public bool colored;
            public float intensity, size, luminanceContribution;
        }
    }

    public class ColorGradingModel
    {
        public Settings settings;

        public struct Settings
        {
            public CurvesSettings curves;
            public BasicSettings basic;
            public ChannelMixerSettings channelMixer;
        }

        public struct CurvesSettings
        {
            public ColorGradingCurve master, red, green, blue, hueVShue, hueVSsat, satVSsat, lumVSsat;
        }

        public struct BasicSettings
        {
            public float contrast, saturation;
        }

        public struct ChannelMixerSettings
        {
            public Vector3 red, green, blue;
        }
    }

    public class ColorGradingCurve
    {
        public AnimationCurve curve;
        public float zeroValue;
        public bool loop;
        public Vector2 bounds;

        public ColorGradingCurve(AnimationCurve curve, float zeroValue, bool loop, Vector2 bounds)
        {
            this.curve = curve;
            this.zeroValue = zeroValue;
            this.loop = loop;
            this.bounds = bounds;
        }
    }
}

namespace UnityStandardAssets.Characters.FirstPerson
{
    // Written from PlayerController's calls: turns the character by "Mouse X", tilts the camera by
    // "Mouse Y" within MinimumX and MaximumX, and frees or locks the cursor when asked.
    [Serializable]
    public class MouseLook
    {
        public float XSensitivity = 2f;
        public float YSensitivity = 2f;
        public float MinimumX = -80f;
        public float MaximumX = 80f;
        public bool forcedUnlock;
        public bool forcedLock;

        // Nothing to set up: each look starts from the transforms as they stand.
        public void Init(Transform character, Transform camera) { }

        public void LookRotation(Transform character, Transform camera)
        {
            character.localRotation *= Quaternion.Euler(0f, Input.GetAxis("Mouse X") * XSensitivity, 0f);

            Vector3 angles = camera.localEulerAngles;
            float pitch = (angles.x > 180f ? angles.x - 360f : angles.x) - Input.GetAxis("Mouse Y") * YSensitivity;
            camera.localEulerAngles = new Vector3(Math.Clamp(pitch, MinimumX, MaximumX), angles.y, angles.z);
        }

        // Free while forcedUnlock holds; forcedLock locks once and is cleared.
        public void UpdateCursorLock()
        {
            if (forcedUnlock)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else if (forcedLock)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                forcedLock = false;
            }
        }
    }
}
