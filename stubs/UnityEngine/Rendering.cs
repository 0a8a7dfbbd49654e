// Stand-in for the Unity engine's rendering, audio and animation components: objects that keep what is set
// on them (texture, mesh, playing flag, trigger) and nothing else; no pixel is drawn and no sound is played.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }

    /// <summary>Keeps the encoded image it was given; the size is read from a PNG or JPEG header.</summary>
    public class Texture2D : Texture
    {
        private byte[] _data = new byte[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            _data = data;
            if (data[0] == 0x89 && data[1] == (byte)'P')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            for (int i = 2; i + 8 < data.Length && data[0] == 0xFF && data[1] == 0xD8; i += 2 + ((data[i + 2] << 8) | data[i + 3]))
            {
                if (data[i + 1] == 0xC0 || data[i + 1] == 0xC2)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
            }
            return data[0] == 0xFF && data[1] == 0xD8;
        }

        /// <summary>
        /// Returns the bytes last given to LoadImage, in whatever format they came, where Unity
        /// encodes the texture's pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return _data;
        }

        public byte[] EncodeToJPG(int quality)
        {
            return _data;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always a new shader of that name, where Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        // As in the engine, a material is made from a shader: no public empty constructor.
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class Mesh : Object
    {
    }

    public class Renderer : Component
    {
        private Material _material;
        internal Vector3 _size = Vector3.one;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        public Material material
        {
            // A blank material, not a copy of sharedMaterial as in Unity.
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }

        /// <summary>A box of the renderer's size (set by the tk2d stand-ins from their content) at the object's world position.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(_size, transform.lossyScale)); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class Camera : Behaviour
    {
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Ignores the camera's projection and size: the screen height always spans two units
            // through the camera's transform.
            return transform.TransformPoint(new Vector3(position.x / Screen.height * 2f - (float)Screen.width / Screen.height, position.y / Screen.height * 2f - 1f, position.z));
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>Starts (or starts again) the clip and prints it, as "[AudioSource] TitleMusic plays".</summary>
        public void Play()
        {
            isPlaying = true;
            Debug.Log("[AudioSource] " + name + " plays");
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Debug.Log("[AudioSource] " + name + " stops");
            }
            isPlaying = false;
        }

        /// <summary>
        /// Empty here: unlike Unity, the clip is not played.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class Animator : Behaviour
    {
        public string State { get; private set; }

        public string LastTrigger { get; private set; }

        public void Play(string stateName)
        {
            State = stateName;
        }

        public void SetTrigger(string name)
        {
            LastTrigger = name;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Straight lines between keys, where Unity interpolates with each key's tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float t = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";

        public int fontSize { get; set; }

        public float characterSize { get; set; } = 1f;

        public TextAnchor anchor { get; set; }
    }

    public static class GUI
    {
        /// <summary>
        /// Always false here, so no click ever reaches it, unlike Unity's button.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
