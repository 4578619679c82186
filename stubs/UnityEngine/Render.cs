// Stand-in of the Unity engine: renderer-only types. The renderer itself is not rebuilt, so these only
// keep the values the game sets on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object { }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    /// <summary>Keeps its parameters; the host reads them to show what the animation would.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool value) && value; }
        public void SetTrigger(string name) { lastTrigger = name; }

        /// <summary>The trigger set last, null before any.</summary>
        public string lastTrigger { get; private set; }
    }
}
