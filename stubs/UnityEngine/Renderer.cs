// Stand-in for the Unity engine: Renderer and its kinds (SpriteRenderer, MeshRenderer, LineRenderer, ParticleSystemRenderer)
// and MeshFilter. Nothing is drawn: they hold what the game sets. `material` gives the renderer its own copy of the shared
// material, as Unity does; a renderer without one gets a blank material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_shared;
        Material m_own;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get => m_shared;
            set { m_shared = value; m_own = null; }
        }

        public Material material
        {
            get
            {
                if (m_own == null || m_own.m_owner != this)
                {
                    m_own = m_shared != null ? new Material(m_shared) : new Material((Shader)null);
                    m_own.m_owner = this;
                    m_shared = m_own;
                }
                return m_own;
            }
            set => sharedMaterial = value;
        }

        /// <summary>
        /// Renderers without an override, MeshRenderer included, give a zero-size box at their
        /// position here; Unity's bounds enclose what is drawn.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        /// <summary>
        /// Rotation is ignored here, unlike Unity's world box around the rotated sprite.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var b = sprite.bounds;
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount { get => m_positions.Length; set => System.Array.Resize(ref m_positions, value); }

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public Vector3 GetPosition(int index) => m_positions[index];
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_positions.Length; i++) m_positions[i] = positions[i];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity gives a copy of a shared mesh; this stub returns sharedMesh itself.
        /// </summary>
        public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
    }
}
