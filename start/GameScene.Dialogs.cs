// Dialogs, cinematics and tutorials of the persistent scene: the normal and demo tutorial panels TutorialHandler
// opens (each placing its button pictures by language; the skill ones are Collectables'), and a camera that keeps the main
// camera's size.
using System.Linq;
using UnityEngine;

public static partial class GameScene
{
    /// <summary>
    /// Panel names run from 0, as in "Normal Tutorial 0", unlike the 1-based names elsewhere.
    /// </summary>
    public const int Tutorials = 4, DemoTutorialCount = 4;

    static void AddDialogs()
    {
        var handler = Root.transform.Find("TutorialHandler").GetComponent<TutorialHandler>();
        // Each panel gets two placement children, A and B, for its button pictures.
        System.Collections.Generic.List<GameObject> Panels(string kind, int n) => Many(n, i =>
        {
            GameObject p = Off(kind + " Tutorial " + i, handler.transform);
            var placement = p.AddComponent<TutorialLocalizationButtonPlacement>();
            Set(placement, "buttonPlacementA", Make("Buttons A", p.transform));
            Set(placement, "buttonPlacementB", Make("Buttons B", p.transform));
            return p;
        }).ToList();
        Set(handler, "tutorials", Panels("Normal", Tutorials));
        Set(handler, "demoTutorials", Panels("Demo", DemoTutorialCount));
        // The effects camera is a child of the main camera.
        Add<MainCameraFollower>("Effects Camera", Camera.transform, typeof(UnityEngine.Camera));
    }
}
