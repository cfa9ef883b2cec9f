// Stand-in for Beautify: the effect component keeps its enabled state and profile.
using UnityEngine;

namespace BeautifyEffect
{
    public class BeautifyProfile : ScriptableObject { }

    public class Beautify : MonoBehaviour
    {
        public BeautifyProfile profile;
    }
}
