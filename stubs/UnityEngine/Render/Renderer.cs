// Stand-in for UnityEngine renderers: they keep their state; bounds come from the transform (and sprite), isVisible from the main camera's view.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats;
        static readonly ConditionalWeakTable<Renderer, MaterialPropertyBlock> blocks = new ConditionalWeakTable<Renderer, MaterialPropertyBlock>();
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);

        public Bounds bounds
        {
            get
            {
                Bounds l = LocalBounds;
                Vector3 s = transform.lossyScale;
                s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(transform.position + Vector3.Scale(l.center, transform.lossyScale), Vector3.Scale(l.size, s));
            }
        }

        public bool isVisible
        {
            get
            {
                Camera c = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || c == null) return false;
                Bounds b = bounds;
                Vector3 p = c.transform.position;
                float h = c.orthographicSize, w = h * c.aspect;
                // Only the main camera's view rectangle around its position is tested, ignoring
                // its rotation; Unity's isVisible is true when any camera, the Scene view
                // included, rendered the object.
                return b.max.x >= p.x - w && b.min.x <= p.x + w && b.max.y >= p.y - h && b.min.y <= p.y + h;
            }
        }

        public Material[] materials
        {
            get { if (mats == null) mats = new[] { new Material() }; return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); }
        }

        /// <summary>
        /// This returns the stored material itself, while Unity's material getter gives the
        /// renderer its own copy on first use.
        /// </summary>
        public Material material { get => materials[0]; set => materials = new[] { value }; }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => blocks.GetOrCreateValue(this).CopyFrom(properties);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;
        public void Clear() { }
    }
}
