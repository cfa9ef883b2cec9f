// Stand-in for cakeslice Outline: a component whose enabled state is kept.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour { }
}
