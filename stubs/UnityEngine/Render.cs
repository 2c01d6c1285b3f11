// Stand-in for the Unity engine (not on this machine): cameras with their projections, and plain holders of
// renderer, material, texture, particle, audio and animation state; the animator plays the clips the example gives it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f;
        public bool orthographic;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public static Camera main => Host.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float W => Screen.width;
        float H => Screen.height;
        float TanH => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            if (orthographic)
                return new Vector3(W / 2 + l.x / orthographicSize * H / 2, H / 2 + l.y / orthographicSize * H / 2, l.z);
            return new Vector3(W / 2 + l.x / l.z / (TanH * W / H) * W / 2, H / 2 + l.y / l.z / TanH * H / 2, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float x = (s.x - W / 2) / (H / 2), y = (s.y - H / 2) / (H / 2);
            Vector3 l = orthographic ? new Vector3(x * orthographicSize, y * orthographicSize, s.z)
                : new Vector3(x * TanH * s.z, y * TanH * s.z, s.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / W, s.y / H, s.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1)) - transform.position);
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        /// <summary>
        /// The size is ignored and not kept, whereas a Unity Texture2D reports it through width and
        /// height.
        /// </summary>
        public Texture2D(int width, int height) { }
    }
    public class Sprite : Object { }
    public class Shader : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Material source) { name = source?.name; mainTexture = source?.mainTexture; color = source?.color ?? Color.white; }
        public Material(Shader shader) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool own;
        public Material material
        {
            get { if (!own) { sharedMaterial = new Material(sharedMaterial); own = true; } return sharedMaterial; }
            set { sharedMaterial = value; own = true; }
        }
        public Material[] materials => new[] { material };
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 p) => positions[index] = p;
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public bool loop = true, isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, isPlaying;
        public AudioClip lastPlayed;
        public void Play() { isPlaying = true; lastPlayed = clip; }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c) => lastPlayed = c;
    }

    public class Animation : Behaviour
    {
        public string playing;
        /// <summary>
        /// Always returns true, whereas Unity returns false when there is no clip to play.
        /// </summary>
        public bool Play(string name) { playing = name; return true; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour, ITick
    {
        class Clip { public string param, state; public float length; public bool hold; public (float time, string method)[] events; }

        List<Clip> clips = new List<Clip>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Clip current;
        float time;

        /// <summary>The example's part: the clip that `param` starts, with its state name, length and events ("0.3:Method").</summary>
        public void AddClip(string param, string state, float length, bool hold, params string[] events) =>
            clips.Add(new Clip
            {
                param = param, state = state, length = length, hold = hold,
                events = events.Select(e => (float.Parse(e.Split(':')[0], System.Globalization.CultureInfo.InvariantCulture), e.Split(':')[1])).ToArray()
            });

        public void SetBool(string name, bool value)
        {
            bools.TryGetValue(name, out bool was);
            bools[name] = value;
            if (value && !was) Begin(name);
            else if (!value && current != null && current.param == name && !current.hold) current = null;
        }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        /// <summary>
        /// Starts the matching clip at once, with time reset to zero, and does nothing if no clip
        /// uses that name; in Unity a trigger is a parameter that transitions consume during the
        /// animator's update.
        /// </summary>
        public void SetTrigger(string name) => Begin(name);

        void Begin(string param)
        {
            Clip c = clips.FirstOrDefault(x => x.param == param);
            if (c == null) return;
            current = c;
            time = 0;
        }

        public string StateName => current?.state;

        /// <summary>
        /// The layer argument is ignored, so every layer reports the one current clip.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { state = current?.state, normalizedTime = current == null ? 0 : time / current.length };

        void ITick.Tick()
        {
            if (current == null) return;
            Clip c = current;
            float before = time;
            time += Time.deltaTime;
            bool last = time >= c.length;
            foreach (var e in c.events)
                if (e.time >= before && (e.time < time || last && e.time <= c.length) && current == c) gameObject.SendMessage(e.method);
            if (current != c || time < c.length) return;
            if (c.hold) return;
            time = 0;
            if (!GetBool(c.param)) current = clips.FirstOrDefault(x => GetBool(x.param));
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { }
    public class Text : Graphic
    {
        public string text = "";
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
    public class RawImage : Graphic
    {
        public Texture texture;
    }
}
