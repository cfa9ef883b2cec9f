// Stand-in for Rewired's UI add-ons: the component types that the game's `using` directives name; they do nothing here.
namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : UnityEngine.MonoBehaviour { }
}

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : UnityEngine.MonoBehaviour { }
}
