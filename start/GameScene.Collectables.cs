// The collectables' parts of the persistent scene: the player's dash also hits the Collectable layer (socks are
// collected by dashing into them) and the tutorial handler holds one tutorial per skill.
using System;
using System.Linq;
using UnityEngine;

public static partial class GameScene
{
    static void AddCollectables()
    {
        // |= adds the layer and keeps the mask's other layers.
        Player.GetComponent<PlayerDash>().dashCollisionMask |= LayerMask.GetMask("Collectable");
        var tutorials = Root.transform.Find("TutorialHandler");
        // The list is indexed by the skill's value, which holds only while the values run
        // 0..Length-1.
        Set(tutorials.GetComponent<TutorialHandler>(), "skillTutorials", Many(Enum.GetValues<PlayerSkills.Skill>().Length, i => Off(((PlayerSkills.Skill)i) + " Tutorial", tutorials)).ToList());
    }
}
