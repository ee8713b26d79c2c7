/*
 * Stand-in for the Unity engine: colliders, renderers, the animator, audio, the camera and the
 * immediate-mode drawing calls. Nothing is rendered or heard: draws are kept in lists and each
 * sound played is logged.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The box in world space, axis-aligned: rotation is ignored.
        internal Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 worldSize = Vector3.Scale(size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            return new Bounds(transform.position + Vector3.Scale(scale, center), worldSize);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        // A unit cube under the object's transform.
        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    // One state that plays for stateLength seconds; behaviours get OnStateEnter when it ends.
    public class Animator : Behaviour
    {
        public float stateLength = 1f;
        public List<StateMachineBehaviour> stateBehaviours = new List<StateMachineBehaviour>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        float time;

        internal override void OnLive()
        {
            time = 0f;
        }

        internal void Tick()
        {
            float previous = time;
            time += Time.deltaTime;
            if (previous < stateLength && time >= stateLength)
            {
                foreach (StateMachineBehaviour b in stateBehaviours.ToList())
                {
                    b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
                }
            }
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = time / stateLength };
        }
    }

    // A looping source plays until stopped, a one-shot for its clip's length.
    public class AudioSource : Behaviour
    {
        public string clip = string.Empty;
        public float length = 1f;
        public bool loop;
        public bool mute;
        bool playing;
        float time;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
            time = 0f;
            Engine.Log.WriteLine("[sound] " + (clip.Length > 0 ? clip : gameObject.name));
        }

        public void Stop()
        {
            playing = false;
        }

        internal void Tick()
        {
            time += Engine.FrameTime;
            if (playing && !loop && time >= length)
            {
                playing = false;
            }
        }
    }

    // A pinhole camera looking along its transform's forward axis.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3(Screen.width / 2f + local.x * focal / local.z, Screen.height / 2f + local.y * focal / local.z, local.z);
        }
    }

    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public readonly Shader shader;
        public readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public void SetInt(string name, int value)
        {
            ints[name] = value;
        }

        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static readonly List<Vector3> vertices = new List<Vector3>();

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Color(Color c)
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
            vertices.Add(new Vector3(x, y, z));
        }
    }

    public static class Gizmos
    {
        public static readonly List<Bounds> cubes = new List<Bounds>();
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            cubes.Add(new Bounds(matrix.MultiplyPoint(center), Vector3.Scale(matrix.scale, size)));
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
            cubes.Add(new Bounds(matrix.MultiplyPoint(center), Vector3.one * radius * 2f));
        }
    }

    public enum FontStyle { Normal, Bold }

    public enum TextClipping { Overflow, Clip }

    public enum TextAnchor { MiddleCenter = 4 }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public FontStyle fontStyle;
        public int fontSize;
        public TextClipping clipping;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(text);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }

    public enum CullMode { Off = 0 }
}
