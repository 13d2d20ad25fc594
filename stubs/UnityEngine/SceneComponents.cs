// Stands in for the engine's scene components that only keep their values: Camera, Renderer
// (materials, and the bounds of the text it draws), AudioSource (plays nothing, keeps its state)
// and AudioReverbZone.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public class Camera : Behaviour
    {
        public float depth { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Pixels from the screen's lower left corner; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float halfHeight = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3((p.x / (halfHeight * aspect) + 1f) / 2f * pixelWidth, (p.y / halfHeight + 1f) / 2f * pixelHeight, p.z);
        }

        /// <summary>Enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Object o in Engine.FindAll(typeof(Camera)))
                {
                    if (((Camera)o).enabled)
                        cameras.Add((Camera)o);
                }
                return cameras.ToArray();
            }
        }

        /// <summary>The first enabled camera tagged "MainCamera" (or named "Main Camera").</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera c in cameras)
                {
                    if (c.CompareTag("MainCamera"))
                        return c;
                }
                foreach (Camera c in cameras)
                {
                    if (c.name == "Main Camera")
                        return c;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Keeps its materials; material and sharedMaterial are the same objects here. Its bounds are
    /// the box of the text it draws (a TextMesh beside it), else an empty box at its position.
    /// </summary>
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                return text != null ? text.Measure() : new Bounds(transform.position, Vector3.zero);
            }
        }

        public Material[] materials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material material
        {
            get
            {
                if (m_materials.Length == 0)
                {
                    Material m = new Material(Shader.Find("Diffuse"));
                    m.name = "Default-Material";
                    m_materials = new Material[] { m };
                }
                return m_materials[0];
            }
            set
            {
                if (m_materials.Length == 0)
                    m_materials = new Material[1];
                m_materials[0] = value;
            }
        }

        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(ulong delay) { isPlaying = true; }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        public void Pause() { isPlaying = false; }
    }

    public class AudioReverbZone : Behaviour
    {
    }
}
