// Stand-in for UB D2FogsPE: the fog effect keeps its enabled state and colour.
using UnityEngine;

namespace UB
{
    public class D2FogsPE : MonoBehaviour
    {
        public Color Color = new Color(1f, 1f, 1f, 1f);
    }
}
