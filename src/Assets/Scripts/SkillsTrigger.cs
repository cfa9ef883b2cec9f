/*
 * While the player stays in this trigger, grants each skill whose flag is ticked in the inspector.
 * The flags are independent, so one trigger can grant several skills. EnableSkill is called again
 * on every physics step of the stay, and nothing here ever disables a skill.
 */
using UnityEngine;

public class SkillsTrigger : MonoBehaviour
{
    [SerializeField] private bool wallJump;
    [SerializeField] private bool doubleJump;
    [SerializeField] private bool dash;
    [SerializeField] private bool stomp;


    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (wallJump)
            {
                PlayerSkills.Instance.EnableSkill(PlayerSkills.Skill.WALLJUMP);
            }

            if (doubleJump)
            {
                PlayerSkills.Instance.EnableSkill(PlayerSkills.Skill.DOUBLEJUMP);
            }

            if(dash)
            {
                PlayerSkills.Instance.EnableSkill(PlayerSkills.Skill.DASH);
            }

            if(stomp)
            {
                PlayerSkills.Instance.EnableSkill(PlayerSkills.Skill.STOMP);
            }
        }
    }
}
