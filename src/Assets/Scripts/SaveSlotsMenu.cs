/*
 * Shows save-slot details and runs a hold-to-delete gesture. SetInfo(int) records the slot,
 * selects it in PlayerDataHandler and fills the detail panel from PlayerDataHandler and
 * PlayerStatsHandler. Update counts how long UIAction is held, mirrors that time on the delete
 * button's fill, and after one second resets the save file and calls SetInfo again for
 * currentSaveSlot. saveSlotDeleted keeps a single hold from resetting twice. The parameterless
 * SetInfo fills summary rows for three slots from index-aligned lists.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using FMODUnity;
using I2.Loc;

public class SaveSlotsMenu : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic saveSlotAnimation;
    [SerializeField] private Image deleteButton;

    [SerializeField] private List<TextMeshProUGUI> saveFileNames;
    [SerializeField] private List<Localize> unlockedChapters;
    [SerializeField] private List<TextMeshProUGUI> totalTimes;
    [SerializeField] private List<TextMeshProUGUI> totalDeaths;

    [SerializeField] private TextMeshProUGUI saveFileName;
    [SerializeField] private Localize unlockedChapter;
    [SerializeField] private TextMeshProUGUI totalPercentage;
    [SerializeField] private TextMeshProUGUI totalTime;
    [SerializeField] private TextMeshProUGUI totalCoins;
    [SerializeField] private TextMeshProUGUI totalDeath;

    /// <summary>
    /// Sock icon i is matched to acquired skin i + 1 and, when that sprite exists, to
    /// sockSprites[i].
    /// </summary>
    [SerializeField] private List<Image> socks;
    [SerializeField] private Sprite sockNotCollected;
    [SerializeField] private List<Sprite> sockSprites;

    [SerializeField] private LocalizedString newGameString;

    [SerializeField] private StudioEventEmitter deleteButtonAudioEvent;

    private int currentSaveSlot;
    private bool saveSlotDeleted;
    private float buttonHeldTime = 0f;

    private void OnEnable()
    {
    }

    private void Update()
    {
        if(Player.Instance.playerInput.GetButton("UIAction"))
        {
            if(!saveSlotDeleted)
            {
                // A zero hold time marks the first held frame, so the sound starts once per press
                // rather than every frame.
                if(buttonHeldTime == 0f)
                {
                    deleteButtonAudioEvent.Play();
                }

                // Unscaled time keeps the hold counting even when Time.timeScale is zero. The fill
                // equals the seconds held, so a 0.5 s hold gives a fill of 0.5.
                buttonHeldTime += Time.unscaledDeltaTime;
                SetDeleteButtonPressAmount(buttonHeldTime);
            }
        }
        else
        {
            // Releasing the button cancels a partial hold and re-arms deletion after a completed
            // one.
            buttonHeldTime = 0f;
            saveSlotDeleted = false;
            SetDeleteButtonPressAmount(buttonHeldTime);
            deleteButtonAudioEvent.Stop();
        }

        // Once the hold passes one second the reset runs. saveSlotDeleted then stops further
        // counting and resets until the button is released, even while it stays down.
        if(buttonHeldTime > 1f && !saveSlotDeleted)
        {
            // ResetSaveFile takes no slot. SetInfo has already passed currentSaveSlot to
            // SetSelectedSaveSlot, and calling it again re-reads that slot to refresh the panel.
            PlayerDataHandler.Instance.ResetSaveFile();
            SetInfo(currentSaveSlot);
            saveSlotDeleted = true;
            buttonHeldTime = 0f;
            SetDeleteButtonPressAmount(buttonHeldTime);
        }
    }

    public void SetInfo(int saveSlot)
    {
        // Animation names are one-based, so slot 0 plays Saveslot_Socks_1.
        saveSlotAnimation.AnimationState.SetAnimation(0, "Saveslot_Socks_" + (saveSlot + 1), true);
        currentSaveSlot = saveSlot;

        PlayerDataHandler.Instance.SetSelectedSaveSlot(saveSlot);

        // A new-game slot shows the localized new-game title, single-space placeholders, chapter 1
        // and no collected socks.
        if(PlayerDataHandler.Instance.saveSlots[saveSlot].newGame)
        {
            saveFileName.text = newGameString;
            totalTime.text = " ";
            totalCoins.text = " ";
            totalDeath.text = " ";
            totalPercentage.text = " ";
            unlockedChapter.SetTerm("Menu/Chapters/CHAPTER 1");

            SetSocksNotCollected();
        }
        else
        {
            saveFileName.text = PlayerDataHandler.Instance.GetPlayerUsername();
            totalPercentage.text = PlayerDataHandler.Instance.GetCompletedPercentage() + " %";
            totalTime.text = PlayerStatsHandler.Instance.GetTotalTime(saveSlot);
            totalCoins.text = PlayerDataHandler.Instance.GetCoinsCollected(saveSlot).ToString();
            totalDeath.text = PlayerStatsHandler.Instance.GetTotalDeaths(saveSlot);
            // The term is built from the chapter number, so a last unlocked chapter of 3 gives
            // Menu/Chapters/CHAPTER 3.
            unlockedChapter.SetTerm("Menu/Chapters/CHAPTER " + PlayerDataHandler.Instance.GetLastUnlockedChapter(saveSlot));

            SetSocks(saveSlot);
        }
    }

    private void SetSocks(int saveSlot)
    {
        for(int sock = 0; sock < socks.Count; sock++)
        {
            if(PlayerDataHandler.Instance.saveSlots[saveSlot].GetAcquiredSkin(sock + 1))
            {
                // An acquired sock past the end of sockSprites falls back to the first sprite.
                // With 3 sprites, for example, an acquired sock at index 4 shows sockSprites[0].
                if(sockSprites.Count > sock)
                {
                    socks[sock].sprite = sockSprites[sock];
                }
                else
                {
                    socks[sock].sprite = sockSprites[0];
                }
            }
            else
            {
                socks[sock].sprite = sockNotCollected;
            }
        }
    }

    private void SetSocksNotCollected()
    {
        for(int sock = 0; sock < socks.Count; sock++)
        {
            socks[sock].sprite = sockNotCollected;
        }
    }

    private void SetInfo()
    {
        // The slot count is fixed at three, so each summary list needs at least three entries.
        // New-game slots hide their time, death and chapter widgets rather than clearing them.
        for(int slot = 0; slot < 3; slot++)
        {
            if (PlayerDataHandler.Instance.saveSlots[slot].newGame)
            {
                totalTimes[slot].gameObject.SetActive(false);
                totalDeaths[slot].gameObject.SetActive(false);
                unlockedChapters[slot].gameObject.SetActive(false);
            }
            else
            {
                totalTimes[slot].gameObject.SetActive(true);
                totalDeaths[slot].gameObject.SetActive(true);
                unlockedChapters[slot].gameObject.SetActive(true);

                totalTimes[slot].text = PlayerStatsHandler.Instance.GetTotalTime(slot);
                totalDeaths[slot].text = PlayerStatsHandler.Instance.GetTotalDeaths(slot);
                unlockedChapters[slot].SetTerm("Menu/Chapters/CHAPTER " + PlayerDataHandler.Instance.GetLastUnlockedChapter(slot));
            }
        }
    }

    /// <summary>
    /// Takes a double and narrows it to float for Image.fillAmount. Update passes the seconds held,
    /// so one second maps to a full fill.
    /// </summary>
    public void SetDeleteButtonPressAmount(double fillAmount)
    {
        deleteButton.fillAmount = (float)fillAmount;
    }
}
