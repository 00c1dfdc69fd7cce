// Stand-in for the game engine (UnityEngine): cameras, renderers, materials, animation and audio. Nothing
// is drawn and no sound is made; they hold what the game sets and what it reads back.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int cullingMask = -1;
        public bool useOcclusionCulling = true;

        // The first enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.find_all<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }

        public static Camera current => main;

        // Projection on a 1920x1080 screen: pixels from the lower left, and depth along the view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 540 / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(960 + v.x / v.z * f, 540 + v.y / v.z * f, v.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float widthMultiplier = 1;
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++)
                points[i] = positions[i];
        }

        public Vector3 GetPosition(int index) => points[index];
    }

    public class Animation : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// Play only sets the flag, which stays set until Stop; in Unity a clip that does not loop
        /// stops playing when it ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float minDistance = 1;
        double playing_until = -1;

        // Playing lasts the clip's length over the pitch, in real time.
        public bool isPlaying => Time.real_now < playing_until;

        public void Play()
        {
            if (clip)
                playing_until = Time.real_now + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }
}
