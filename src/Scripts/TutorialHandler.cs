/*
 * Shows one tutorial panel at a time from three inspector lists of skill, general and demo
 * tutorials. Opening a panel sets the TUTORIAL game state, switches input to the menu maps and
 * plays a sound. A UISubmit press closes it, sets the game state back to GAME and, 0.1 real-time
 * seconds later, clears isActive and restores the action maps. While isActive is set, every Show
 * method returns without effect.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class TutorialHandler : MonoBehaviour
{
    public static TutorialHandler Instance;
    [SerializeField] private List<GameObject> skillTutorials;
    [SerializeField] private List<GameObject> tutorials;
    [SerializeField] private List<GameObject> demoTutorials;
    private GameObject currentTutorial;
    /// <summary>
    /// True from a successful Show call until WaitAndDeactivate finishes, covering the 0.1 s after
    /// the panel is hidden.
    /// </summary>
    private bool isActive;
    private bool extraSpawnTutorialShown;

    [Header("Audio")]
    [EventRef]
    public string openSoundEvent;
    [EventRef]
    public string closeSoundEvent;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    void Update()
    {
        if (isActive && InputController.Instance.GetPlayerInput().GetButtonDown("UISubmit"))
        {
            HideCurrentTutorial();
        }
    }

    private void HideCurrentTutorial()
    {
        GameManager.Instance.SetGameState(GameManager.GameState.GAME);
        currentTutorial.SetActive(false);
        AudioUtils.Play(closeSoundEvent, transform.position);
        StartCoroutine(WaitAndDeactivate());
    }

    private IEnumerator WaitAndDeactivate()
    {
        // Real time is used, so the wait completes regardless of Time.timeScale.
        yield return new WaitForSecondsRealtime(0.1f);
        isActive = false;
        InputController.Instance.EnableActionControllerMaps();
    }

    public void ShowSkillTutorial(int tutorialIndex)
    {
        if (!isActive)
        {
            // Out-of-range indexes are ignored, e.g. index 3 with three entries does nothing.
            if (skillTutorials.Count > tutorialIndex)
            {
                GameManager.Instance.SetGameState(GameManager.GameState.TUTORIAL);
                InputController.Instance.EnableMenuControllerMaps();
                skillTutorials[tutorialIndex].SetActive(true);
                currentTutorial = skillTutorials[tutorialIndex];
                isActive = true;
                AudioUtils.Play(openSoundEvent, transform.position);
            }
        }
    }

    public void ShowTutorial(int tutorialIndex)
    {
        if (!isActive)
        {
            if (tutorials.Count > tutorialIndex)
            {
                GameManager.Instance.SetGameState(GameManager.GameState.TUTORIAL);
                InputController.Instance.EnableMenuControllerMaps();
                tutorials[tutorialIndex].SetActive(true);
                currentTutorial = tutorials[tutorialIndex];
                isActive = true;
                AudioUtils.Play(openSoundEvent, transform.position);
            }
        }
    }

    public void ShowDemoTutorial(int tutorialIndex)
    {
        if (!isActive)
        {
            if (demoTutorials.Count > tutorialIndex)
            {
                GameManager.Instance.SetGameState(GameManager.GameState.TUTORIAL);
                InputController.Instance.EnableMenuControllerMaps();
                demoTutorials[tutorialIndex].SetActive(true);
                currentTutorial = demoTutorials[tutorialIndex];
                isActive = true;
                AudioUtils.Play(openSoundEvent, transform.position);
            }
        }
    }

    public void ShowExtraSpawnTutorialWhenKilled()
    {
        if (!extraSpawnTutorialShown)
        {
            // Needs at least ten deaths with extra spawn points and cutscene skipping both turned
            // off.
            if (PlayerStatsHandler.Instance.GetCurrentDeathCount() >= 10 && !GameOptions.Instance.GetExtraSpawnPoints() && !GameOptions.Instance.GetSkipCutscenes())
            {
                ShowDemoTutorial((int)DemoTutorials.DEMO_EXTRA_SPAWN);
                // The flag is set after the call whether or not ShowDemoTutorial showed anything,
                // so this tutorial is not offered again during this handler's lifetime.
                extraSpawnTutorialShown = true;
            }
        }
    }
}
