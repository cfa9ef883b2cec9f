/*
 * Shows or hides one animation object per skill, using the PlayerSkills.Skill value as the array
 * index.
 */
using UnityEngine;

public class NewSkillUI : MonoBehaviour
{
    [SerializeField] private GameObject[] skillAnimations;

    public void StartAnimation(PlayerSkills.Skill skill)
    {
        skillAnimations[(int)skill].SetActive(true);
    }

    public void StopAnimation(PlayerSkills.Skill skill)
    {
        skillAnimations[(int)skill].SetActive(false);
    }
}
