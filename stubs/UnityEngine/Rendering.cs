// Stand-in for UnityEngine (rendering): blank assets (Sprite, Texture, AudioClip, Material, Shader), renderers, Camera, Canvas, Gizmos, ParticleSystem.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class AudioClip : Object { }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
    }

    public class Renderer : Component
    {
        [NonSerialized] Material mat;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        // One material per renderer, made on first use.
        public Material material
        {
            get { if (mat == null) mat = new Material { name = (gameObject != null ? gameObject.name : "") + " (Instance)" }; return mat; }
            set { mat = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        static Camera made;
        // The camera on the first live object tagged MainCamera, else one made on demand.
        public static Camera main
        {
            get
            {
                GameObject tagged = GameObject.FindGameObjectWithTag("MainCamera");
                Camera cam = tagged != null ? tagged.GetComponent<Camera>() : null;
                if (cam != null) return cam;
                if (made == null)
                {
                    var go = new GameObject("Main Camera");
                    made = go.AddComponent<Camera>();
                    go.tag = "MainCamera";
                }
                return made;
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { Vector3 c = transform.position; return new Vector3(p.x + c.x, p.y + c.y, p.z); }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class ParticleSystem : Component { }
}
