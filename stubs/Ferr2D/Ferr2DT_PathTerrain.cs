// Stand-in for Ferr2D: the path terrain component, found by type.
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour { }
