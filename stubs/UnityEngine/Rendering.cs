// Stand-in for Unity's rendering types (Shader, Material, MaterialPropertyBlock, Renderer,
// SpriteRenderer, Sprite, textures, GL, SortingLayer, ParticleSystem and its renderer,
// UnityEngine.U2D.SpriteShapeRenderer, UnityEngine.Sprites.DataUtility). Nothing is drawn: each
// keeps the values a renderer would draw with, so they can be read back. Not Unity's code; written
// from what the project calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id))
            {
                id = s_PropertyIds.Count + 1;
                s_PropertyIds[name] = id;
            }
            return id;
        }

        /// <summary>
        /// Every name gives a new Shader here, unlike Unity, which returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        internal Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();

        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out float value) ? value : 0f;
        public void SetVector(int nameID, Vector4 value) => m_Vectors[nameID] = value;
        public Vector4 GetVector(int nameID) => m_Vectors.TryGetValue(nameID, out Vector4 value) ? value : Vector4.zero;

        internal void CopyTo(MaterialPropertyBlock target)
        {
            target.m_Floats = new Dictionary<int, float>(m_Floats);
            target.m_Vectors = new Dictionary<int, Vector4>(m_Vectors);
        }
    }

    public class Material : Object
    {
        private readonly MaterialPropertyBlock m_Properties = new MaterialPropertyBlock();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            source.m_Properties.CopyTo(m_Properties);
        }

        public Shader shader { get; }

        public void SetFloat(int nameID, float value) => m_Properties.SetFloat(nameID, value);
        public float GetFloat(int nameID) => m_Properties.GetFloat(nameID);
        public void SetVector(int nameID, Vector4 value) => m_Properties.SetVector(nameID, value);
        public Vector4 GetVector(int nameID) => m_Properties.GetVector(nameID);
    }

    public class Renderer : Component
    {
        [System.NonSerialized] private Material m_Instance;
        private readonly Dictionary<int, MaterialPropertyBlock> m_PropertyBlocks = new Dictionary<int, MaterialPropertyBlock>();

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Visibility here depends only on enabled and the object being active in the hierarchy; in
        /// Unity it is true only while some camera renders the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Material sharedMaterial { get; set; }

        // The first use gives this renderer its own copy of its shared material.
        public Material material
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Default"));
                    sharedMaterial = m_Instance;
                }
                return m_Instance;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => GetPropertyBlock(properties, -1);

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (m_PropertyBlocks.TryGetValue(materialIndex, out var block))
            {
                block.CopyTo(properties);
            }
            else
            {
                new MaterialPropertyBlock().CopyTo(properties);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            var block = new MaterialPropertyBlock();
            properties.CopyTo(block);
            m_PropertyBlocks[materialIndex] = block;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here, whereas Unity uses it for the bit count of the depth
        /// buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        // Stand-in only: the colour the texture was last cleared to, since nothing is drawn.
        public Color clearedColor { get; internal set; }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null)
            {
                RenderTexture.active.clearedColor = backgroundColor;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public static class SortingLayer
    {
        private static readonly List<string> s_Names = new List<string> { "Default" };

        /// <summary>
        /// An unknown name is added here and gets the next list index, unlike Unity, whose sorting
        /// layers come only from the project's settings.
        /// </summary>
        public static int NameToID(string name)
        {
            if (!s_Names.Contains(name))
            {
                s_Names.Add(name);
            }
            return s_Names.IndexOf(name);
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        private enum State
        {
            Stopped,
            Playing,
            Paused
        }

        private State m_State = State.Playing;

        public bool isPaused => m_State == State.Paused;
        public bool isStopped => m_State == State.Stopped;

        public void Play(bool withChildren = true) => SetState(State.Playing, withChildren);
        public void Pause(bool withChildren = true) => SetState(State.Paused, withChildren);
        /// <summary>
        /// The stop behaviour is ignored here; in Unity StopEmittingAndClear also removes the
        /// particles already alive.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => SetState(State.Stopped, withChildren);

        private void SetState(State state, bool withChildren)
        {
            m_State = state;
            if (withChildren)
            {
                foreach (var child in transform.Children)
                {
                    child.GetComponent<ParticleSystem>()?.SetState(state, true);
                }
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}

namespace UnityEngine.U2D
{
    public class SpriteShapeRenderer : Renderer
    {
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        // The sprite's rectangle in its texture, as (xMin, yMin, xMax, yMax) UVs.
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            Rect rect = sprite.rect;
            float width = sprite.texture.width;
            float height = sprite.texture.height;
            return new Vector4(rect.xMin / width, rect.yMin / height, rect.xMax / width, rect.yMax / height);
        }
    }
}
