// Stand-in for UnityEngine materials, shaders, textures and sprites: properties are kept per name; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal T Get<T>(int id) => values.TryGetValue(id, out object v) && v is T t ? t : default;
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (var kv in other.values) values[kv.Key] = kv.Value;
        }

        public void SetFloat(int id, float value) => values[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => values[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => Get<Color>(id);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
    }

    public class Material : Object
    {
        readonly MaterialPropertyBlock p = new MaterialPropertyBlock();

        public Color color
        {
            get => p.values.ContainsKey(Shader.PropertyToID("_Color")) ? GetColor("_Color") : Color.white;
            set => SetColor("_Color", value);
        }

        public void SetFloat(string name, float value) => p.SetFloat(name, value);
        public float GetFloat(string name) => p.GetFloat(name);
        public void SetColor(string name, Color value) => p.SetColor(name, value);
        public Color GetColor(string name) => p.GetColor(name);
        public void SetVector(string name, Vector4 value) => p.values[Shader.PropertyToID(name)] = value;
        public void SetTextureOffset(string name, Vector2 value) => p.values[Shader.PropertyToID(name + "_ST.offset")] = value;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// This stub keeps only the two sizes, while Unity's Texture2D also allocates pixel storage
        /// for reading and writing pixels.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        Sprite() { }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                return new Bounds(new Vector3(rect.width / 2f - pivot.x, rect.height / 2f - pivot.y, 0f) / pixelsPerUnit, size);
            }
        }

        /// <summary>
        /// This stub does not check the texture or rect, while Unity rejects a rect that lies
        /// outside the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }
}
