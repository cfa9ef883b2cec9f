// Stand-in for UnityEngine: LayerMask, layer names numbered on first use (Default 0, new names from 8 up).
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Serializable]
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
            { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
        static int next = 8;
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            // An unknown name gets the next free layer from 8 up in this stub; Unity's NameToLayer
            // returns -1 for a name that is not defined.
            if (!layers.TryGetValue(name, out int l)) { if (next > 31) return -1; layers[name] = l = next++; }
            return l;
        }
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
