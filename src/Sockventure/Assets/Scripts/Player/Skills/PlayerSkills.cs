/*
 * Answers whether the player has each movement skill, drawing on one of two stores. In speedrun
 * mode IsSkillAcquired reads this component's own flags, which EnableChapterSkills sets from the
 * chapter index and game mode. Otherwise it reads the flags of the selected save slot in
 * PlayerDataHandler. EnableSkill and DisableSkill change both stores, while EnableAllSkills
 * touches only the save file and DisableAllSkills only the local flags. GLIDE exists only as a
 * local flag and is never stored in the save.
 */
using UnityEngine;

public class PlayerSkills : MonoBehaviour
{
    public enum Skill
    {
        WALLJUMP,
        DOUBLEJUMP,
        DASH,
        STOMP,
        GLIDE
    }

    /// <summary>
    /// Set by the first instance; any later one destroys its whole GameObject.
    /// </summary>
    public static PlayerSkills Instance;

    /// <summary>
    /// Turns on the F5 to F9 keys in Update, which toggle or set the selected slot's skill flags
    /// directly without writing the save file.
    /// </summary>
    [SerializeField] private bool allowDebugSkillActivation;
    /// <summary>
    /// These local flags are read only in speedrun mode, except glideSkill, which is read in every
    /// mode.
    /// </summary>
    private bool wallJumpSkill;
    private bool doubleJumpSkill;
    private bool dashSkill;
    private bool stompSkill;
    private bool glideSkill;

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (allowDebugSkillActivation)
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                PlayerDataHandler.Instance.GetCurrentSaveFile().doubleJumpSkill = !PlayerDataHandler.Instance.GetCurrentSaveFile().doubleJumpSkill;
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                PlayerDataHandler.Instance.GetCurrentSaveFile().wallJumpSkill = !PlayerDataHandler.Instance.GetCurrentSaveFile().wallJumpSkill;
            }

            if (Input.GetKeyDown(KeyCode.F7))
            {
                PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill = !PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill;
            }

            if (Input.GetKeyDown(KeyCode.F8))
            {
                PlayerDataHandler.Instance.GetCurrentSaveFile().stompSkill = !PlayerDataHandler.Instance.GetCurrentSaveFile().stompSkill;
            }

            if (Input.GetKeyDown(KeyCode.F9))
            {
                // Sets the four save-file flags, not the local ones, so speedrun mode is
                // unaffected.
                EnableAllSkills();
            }
        }

    }

    public bool IsSkillAcquired(Skill skill)
    {
        switch (skill)
        {
            case Skill.DASH:
                if (GameOptions.Instance.GetSpeedrunMode()) { return dashSkill; }
                else { return PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill; }
            case Skill.WALLJUMP:
                if (GameOptions.Instance.GetSpeedrunMode()) { return wallJumpSkill; }
                else { return PlayerDataHandler.Instance.GetCurrentSaveFile().wallJumpSkill; }
            case Skill.DOUBLEJUMP:
                if (GameOptions.Instance.GetSpeedrunMode()) { return doubleJumpSkill; }
                else { return PlayerDataHandler.Instance.GetCurrentSaveFile().doubleJumpSkill; }
            case Skill.STOMP:
                if (GameOptions.Instance.GetSpeedrunMode()) { return stompSkill; }
                else { return PlayerDataHandler.Instance.GetCurrentSaveFile().stompSkill; }
            // Glide ignores the mode and uses the local flag.
            case Skill.GLIDE: return glideSkill;
        }
        // Reached only for a value outside the listed cases.
        return false;
    }

    public void EnableSkill(Skill skill)
    {
        switch (skill)
        {
            case Skill.DASH:
                PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill = true;
                dashSkill = true;
                break;
            case Skill.WALLJUMP:
                PlayerDataHandler.Instance.GetCurrentSaveFile().wallJumpSkill = true;
                wallJumpSkill = true;
                break;
            case Skill.DOUBLEJUMP:
                PlayerDataHandler.Instance.GetCurrentSaveFile().doubleJumpSkill = true;
                doubleJumpSkill = true;
                break;
            case Skill.STOMP:
                PlayerDataHandler.Instance.GetCurrentSaveFile().stompSkill = true;
                stompSkill = true;
                break;
            case Skill.GLIDE:
                glideSkill = true;
                break;
        }

        // Repeats the save-file write through PlayerDataHandler; for GLIDE that call changes
        // nothing.
        PlayerDataHandler.Instance.SetSkill(skill);
    }

    /// <summary>
    /// Rebuilds the local flags from scratch. In story mode, chapters below 2 get none, 2 adds wall
    /// jump, 3 adds double jump, 4 and 5 add dash, and 6 adds stomp; indexes above 6 also get none.
    /// Dark world gives the first three and copies stomp from the save, and any other mode leaves
    /// all four off. Glide is not touched.
    /// </summary>
    public void EnableChapterSkills(int chapterIndex)
    {
        wallJumpSkill = false;
        doubleJumpSkill = false;
        dashSkill = false;
        stompSkill = false;

        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            if (chapterIndex == 2)
            {
                wallJumpSkill = true;
            }
            if (chapterIndex == 3)
            {
                wallJumpSkill = true;
                doubleJumpSkill = true;
            }
            if (chapterIndex == 4 || chapterIndex == 5)
            {
                wallJumpSkill = true;
                doubleJumpSkill = true;
                dashSkill = true;
            }
            if (chapterIndex == 6)
            {
                wallJumpSkill = true;
                doubleJumpSkill = true;
                dashSkill = true;
                stompSkill = true;
            }
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            wallJumpSkill = true;
            doubleJumpSkill = true;
            dashSkill = true;
            // In dark world, stomp follows the slot's progress rather than the chapter.
            stompSkill = PlayerDataHandler.Instance.GetCurrentSaveFile().stompSkill;
        }
        
    }

    public void EnableAllSkills()
    {
        PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill = true;
        PlayerDataHandler.Instance.GetCurrentSaveFile().wallJumpSkill = true;
        PlayerDataHandler.Instance.GetCurrentSaveFile().doubleJumpSkill = true;
        PlayerDataHandler.Instance.GetCurrentSaveFile().stompSkill = true;
    }

    /// <summary>
    /// Glide has only a local flag to clear; unlike EnableSkill, this method does not call
    /// PlayerDataHandler.SetSkill.
    /// </summary>
    public void DisableSkill(Skill skill)
    {
        switch (skill)
        {
            case Skill.DASH:
                PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill = false;
                dashSkill = false;
                break;
            case Skill.WALLJUMP:
                PlayerDataHandler.Instance.GetCurrentSaveFile().wallJumpSkill = false;
                wallJumpSkill = false;
                break;
            case Skill.DOUBLEJUMP:
                PlayerDataHandler.Instance.GetCurrentSaveFile().doubleJumpSkill = false;
                doubleJumpSkill = false;
                break;
            case Skill.STOMP:
                PlayerDataHandler.Instance.GetCurrentSaveFile().stompSkill = false;
                stompSkill = false;
                break;
            case Skill.GLIDE:
                glideSkill = false;
                break;
        }
    }

    /// <summary>
    /// Clears only the local flags; the save file and glide stay as they are.
    /// </summary>
    public void DisableAllSkills()
    {
        dashSkill      = false;
        wallJumpSkill  = false;
        doubleJumpSkill = false;
        stompSkill     = false;
    }
}
