// Stand-in for the Unity engine: rendering. Nothing is drawn; cameras, lights, renderers,
// materials, meshes, sprites and textures hold the state the game sets on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    /// <summary>A material keeps its named properties; color is "_Color".</summary>
    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color v; return colors.TryGetValue(propertyName, out v) ? v : Color.white; }
        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] data;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Cubemap : Texture { }

    public class Sprite : Object
    {
        /// <summary>A sprite named after its texture.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot arguments are ignored in this stub, while Unity keeps them on the
            // sprite it makes.
            return new Sprite { name = texture == null ? "" : texture.name };
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        /// <summary>
        /// Unlike Unity, this setter takes any indices, including ones that point past the
        /// vertices.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
        }
    }

    public class MeshFilter : Component
    {
        Mesh ownMesh;

        public Mesh sharedMesh { get; set; }

        /// <summary>The filter's own mesh: a copy of the shared one (a blank one when it had none), made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (ownMesh == null || sharedMesh != ownMesh)
                {
                    Mesh source = sharedMesh;
                    ownMesh = new Mesh { name = source == null ? name : source.name + " Instance" };
                    if (source != null)
                    {
                        ownMesh.vertices = (Vector3[])source.vertices.Clone();
                        ownMesh.triangles = (int[])source.triangles.Clone();
                        ownMesh.uv = (Vector2[])source.uv.Clone();
                        ownMesh.normals = (Vector3[])source.normals.Clone();
                    }
                    sharedMesh = ownMesh;
                }
                return ownMesh;
            }
        }

        /// <summary>A copy shares the original's mesh until it asks for its own.</summary>
        internal override void OnCloned(Dictionary<Object, Object> map) { ownMesh = null; }
    }

    public abstract class Renderer : Component
    {
        Material materialValue;
        bool instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get { return materialValue; } set { materialValue = value; instanced = false; } }

        /// <summary>The renderer's own material: a copy of the shared one made on first use (a blank one when it had none).</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    materialValue = new Material(materialValue) { name = (materialValue == null ? name : materialValue.name) + " (Instance)" };
                    instanced = true;
                }
                return materialValue;
            }
            set { materialValue = value; instanced = true; }
        }

        /// <summary>A copy shares the original's material until it asks for its own.</summary>
        internal override void OnCloned(Dictionary<Object, Object> map) { instanced = false; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        public float GetBlendShapeWeight(int index) { float w; return blendShapeWeights.TryGetValue(index, out w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            base.OnCloned(map);
            blendShapeWeights = new Dictionary<int, float>(blendShapeWeights);
        }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    /// <summary>Keeps its points and widths, set with the legacy SetVertexCount and SetWidth.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        [Obsolete] public void SetVertexCount(int count) { Array.Resize(ref points, count); }
        [Obsolete] public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            base.OnCloned(map);
            points = (Vector3[])points.Clone();
        }
    }

    /// <summary>Camera.main is the first enabled camera on an object tagged "MainCamera"; when the scene holds none, a placeholder "Main Camera".</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        public static Camera main
        {
            get
            {
                foreach (Camera c in Host.FindObjects<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                // When the scene holds no enabled camera tagged "MainCamera", this stub makes a
                // placeholder camera. In the same case Unity gives null.
                GameObject go = Host.PlaceholderRoot("Main Camera", "MainCamera");
                return go == null ? null : go.AddComponent<Camera>();
            }
        }

        /// <summary>A perspective ray from the camera through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / Screen.width * 2f - 1f) * tan * Screen.width / Screen.height;
            float y = (position.y / Screen.height * 2f - 1f) * tan;
            return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1f)));
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        static RenderSettings() { Reset(); }

        public static FogMode fogMode { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; }

        /// <summary>The engine's defaults; called by Host.Reset.</summary>
        internal static void Reset()
        {
            fogMode = FogMode.ExponentialSquared;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            ambientIntensity = 1f;
        }
    }

    /// <summary>Editor drawing: does nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    /// <summary>The layers of the absent project settings: the engine's built-in names, and each other name
    /// gets the next free user layer (from 8) the first time it is asked for.</summary>
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int nextUserLayer = 8;

        int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layers.TryGetValue(layerName, out layer)) return layer;
            // Unlike Unity, which returns -1 for any name not defined in the project settings,
            // this stub gives an unknown name the next free user layer. It returns -1 only once
            // layers 8 to 31 are used up.
            if (nextUserLayer > 31) return -1;
            layers[layerName] = nextUserLayer;
            return nextUserLayer++;
        }
    }
}
