/*
 * Drives the in-game HUD: coin counters, timer visibility, the save indicator, the chapter stats
 * panel and the new-skill screen. Other systems reach it through the static Instance and push
 * values in; coin labels combine the given count with GameManager's coin lists and the saved
 * chapter coins. NewSkill and Continue form a pair: NewSkill shows the skill screen and, after 1.5
 * s, lets Update accept UISubmit or Jump to call Continue, which hides it and hands control back
 * to gameplay.
 */
using System.Collections;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHandler : MonoBehaviour
{
    public static UIHandler Instance;
    [SerializeField]private TextMeshProUGUI currentCoinCountUI;
    public TextMeshProUGUI CoinCountUI;
    [SerializeField] private GameObject timerUI;
    [SerializeField] private GameObject coinImage;
    [SerializeField] private Animator coinAnimator;
    [SerializeField] private Image timerImage;
    [SerializeField] private SkeletonGraphic savingAnimation;
    [SerializeField] private Animator bestTimeAnimator;
    [SerializeField] private bool showBestTimeText;
    [SerializeField] private GameObject CutsceneUI;
    [SerializeField] private GameObject playerNameInput;
    public GameObject GameUI;
    public GameObject ChapterStats;
    private Canvas UICanvas;
    private NewSkillUI newSkillUI;
    private PlayerSkills.Skill newSkill;
    /// <summary>
    /// Set by WaitBeforeCanInput and cleared by Continue; while true, Update polls for the continue
    /// press.
    /// </summary>
    private bool waitInputToContinue;
    private Vector3 originalCoinScale;
    private Vector3 originalTimerScale;
    private IEnumerator hideCoinUI;
    private Color transparentColor;
    /// <summary>
    /// Last count passed to UpdateCoinCount; AddCoinToUI and the parameterless overload build on
    /// it.
    /// </summary>
    private int coinUICount;
    private int currentCoinsCount;

    /// <summary>
    /// Keeps the first instance; a duplicate's GameObject is destroyed at the end of the frame.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        transparentColor = Color.white;
        transparentColor.a = 0f;
        newSkillUI = GetComponentInChildren<NewSkillUI>(true);
        UICanvas = GetComponent<Canvas>();
        originalCoinScale = coinImage.transform.localScale;
        originalTimerScale = timerImage.transform.localScale;
        // Timer visibility is restored from the saved option when the HUD starts.
        timerUI.SetActive(GameOptions.Instance.GetShowTimer());
    }

    private void Update()
    {
        if (waitInputToContinue && (InputController.Instance.GetPlayerInput().GetButtonDown("UISubmit") || InputController.Instance.GetPlayerInput().GetButtonDown("Jump")))
        {
            Continue();
        }
        // F5 toggles the coin display in story mode when debug buttons are enabled in GameOptions.
        if(GameOptions.Instance.useDebugButtons && Input.GetKeyDown(KeyCode.F5))
        {
            ToggleGameUI();
        }
    }

    public void UpdateUI(int index, float value)
    {
        Color color = Color.white;
        color.a = value;
    }

    public void ShowGameUI()
    {
        GameUI.SetActive(true);
        // Coins show in story mode and hide in dark world; in any other mode the coin image keeps
        // its current state.
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            coinImage.gameObject.SetActive(true);
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            coinImage.gameObject.SetActive(false);
        }
    }

    public void ToggleGameUI()
    {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            coinImage.gameObject.SetActive(!coinImage.gameObject.activeSelf);
        }
    }

    public void HideGameUI()
    {
        GameUI.SetActive(false);
    }

    public void ShowTimer(int selection)
    {
        // Selection 0 hides the timer; any other value shows it, and the choice is saved to
        // GameOptions.
        if (selection == 0)
        {
            timerUI.SetActive(false);
            GameOptions.Instance.SetShowTimer(false);
        }
        else
        {
            timerUI.SetActive(true);
            GameOptions.Instance.SetShowTimer(true);
        }
    }

    public void ToggleShowTimer()
    {
        timerUI.SetActive(!timerUI.activeSelf);
        // Saves the state read back after toggling, so the option matches what is on screen.
        GameOptions.Instance.SetShowTimer(timerUI.activeSelf);
    }

    public void OpenPlayerNameInput()
    {
        CutsceneUI.SetActive(true);
        // If playerNameInput carries a TextInputButton, selecting it fires its OnSelect, which
        // clears the field and starts text input.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(playerNameInput);
    }

    public void ShowChapterStats(int chapterIndex)
    {
        ChapterStats.SetActive(true);
    }

    public void HideChapterStats()
    {
        ChapterStats.SetActive(false);
    }

    public void ActivateCoinUI(bool active)
    {
        if (active)
        {
            if (hideCoinUI != null)
            {
                StopCoroutine(hideCoinUI);
            }
            CoinCountUI.color = Color.white;
        }
    }

    public void AnimateTimer()
    {
    }

    public void UpdateCoinCount(int count)
    {
        // Example: count 3 with 20 entries in GameManager.coins gives "3 / 20"; with 5 saved
        // chapter coins and 4 in currentCoins, the second label reads "3 / 9".
        CoinCountUI.text = count + " / " + GameManager.Instance.coins.Count;
        coinUICount = count;
        currentCoinsCount = PlayerStatsHandler.Instance.GetSavedCurrentChapterCoins() + GameManager.Instance.currentCoins.Count;
        currentCoinCountUI.text = count + " / " + currentCoinsCount;
    }

    /// <summary>
    /// Refreshes both labels with the stored coinUICount, for when the totals change but the count
    /// does not.
    /// </summary>
    public void UpdateCoinCount()
    {
        CoinCountUI.text = coinUICount + " / " + GameManager.Instance.coins.Count;
        currentCoinsCount = PlayerStatsHandler.Instance.GetSavedCurrentChapterCoins() + GameManager.Instance.currentCoins.Count;
        currentCoinCountUI.text = coinUICount + " / " + currentCoinsCount;
    }

    public void SetCoinUI(int count)
    {
        UpdateCoinCount(count);
        CoinCountUI.color = Color.white;
        if (hideCoinUI != null)
        {
            StopCoroutine(hideCoinUI);
        }
    }

    public void ShowBestTime()
    {
        if (showBestTimeText)
        {
            bestTimeAnimator.gameObject.SetActive(true);
            bestTimeAnimator.Play("newBestTime");
        }
    }

    public void AddCoinToUI()
    {
        // Increments from the stored count, e.g. 3 becomes 4, then triggers the pop animation.
        UpdateCoinCount(coinUICount + 1);
        CoinCountUI.color = Color.white;
        coinAnimator.SetTrigger("pop");
        if (hideCoinUI != null)
        {
            StopCoroutine(hideCoinUI);
        }
    }

    public void PlaySaveAnimation()
    {
        savingAnimation.gameObject.SetActive(true);
        // Clearing tracks restarts the clip from the beginning if it is already playing; false
        // means it does not loop.
        savingAnimation.AnimationState.ClearTracks();
        savingAnimation.AnimationState.SetAnimation(0, "ui_character_saved", false);
        // The hide delay is the clip's own duration, measured in real time.
        StartCoroutine(WaitAndDisableSaveAnimation(savingAnimation.SkeletonData.FindAnimation("ui_character_saved").Duration));
    }

    private IEnumerator WaitAndDisableSaveAnimation(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        savingAnimation.gameObject.SetActive(false);
    }

    public void NewSkill(PlayerSkills.Skill skill)
    {
        newSkill = skill;
        newSkillUI.gameObject.SetActive(true);
        newSkillUI.StartAnimation(skill);
        // Input is accepted only after 1.5 scaled seconds, so a press made while the skill screen
        // appears does not dismiss it.
        StartCoroutine(WaitBeforeCanInput(1.5f));
    }

    private IEnumerator WaitBeforeCanInput(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        waitInputToContinue = true;
    }

    public void Continue()
    {
        waitInputToContinue = false;
        newSkillUI.StopAnimation(newSkill);
        newSkillUI.gameObject.SetActive(false);
        GameManager.Instance.SwitchToGameMode();
        // Continue leaves the player in the IDLE state whatever state it was in before the skill
        // screen.
        Player.Instance.SetPlayerState(Player.PlayerState.IDLE);
    }
}
