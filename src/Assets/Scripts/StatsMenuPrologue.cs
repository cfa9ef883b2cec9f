/*
 * Fills a stats screen for chapter index 7 each time it is enabled, from PlayerStatsHandler's
 * formatted strings and the current save file. It shows best and total time and deaths for the
 * normal and dark versions of that chapter, coin percentage, sock count and save-wide totals. It
 * also sets three sock images and three challenge icons. Awake stores Rewired player 0 in
 * playerInput.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Rewired;

public class StatsMenuPrologue : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI bestTimeText;
    [SerializeField] private TextMeshProUGUI bestDeathsText;
    [SerializeField] private TextMeshProUGUI coinsCollectedText;
    [SerializeField] private TextMeshProUGUI socksCollected;

    [SerializeField] private TextMeshProUGUI chapterTotalTimeText;
    [SerializeField] private TextMeshProUGUI chapterTotalDeathsText;

    [SerializeField] private TextMeshProUGUI darkWorldBestTimeText;
    [SerializeField] private TextMeshProUGUI darkWorldBestDeathsText;
    [SerializeField] private TextMeshProUGUI darkWorldTotalTimeText;
    [SerializeField] private TextMeshProUGUI darkWorldTotalDeathsText;


    [SerializeField] private TextMeshProUGUI totalTimeText;
    [SerializeField] private TextMeshProUGUI totalDeathsText;

    [SerializeField] private Image sock1;
    [SerializeField] private Image sock2;
    [SerializeField] private Image sock3;
    [SerializeField] private Sprite sockNotCollected;
    [SerializeField] private Sprite sock1Sprite;
    [SerializeField] private Sprite sock2Sprite;
    [SerializeField] private Sprite sock3Sprite;

    [SerializeField] private Image challenge1;
    [SerializeField] private Image challenge2;
    [SerializeField] private Image challenge3;
    [SerializeField] private Sprite challengeNotCompleted;
    [SerializeField] private Sprite challengeCompleted;

    [HideInInspector] public Rewired.Player playerInput;

    void Awake()
    {
        playerInput = ReInput.players.GetPlayer(0);
    }


    void OnEnable()
    {
        // Refreshed on every enable, so the values match the save as it is when the menu opens.
        GetStats();
    }

    public void GetStats()
    {
        // Every chapter lookup in this method uses index 7.
        bestTimeText.text = PlayerStatsHandler.Instance.GetChapterBestTimeText(7);
        bestDeathsText.text = PlayerStatsHandler.Instance.GetChapterBestDeaths(7);
        chapterTotalTimeText.text = PlayerStatsHandler.Instance.GetChapterTotalTime(7);
        chapterTotalDeathsText.text = PlayerStatsHandler.Instance.GetChapterTotalDeaths(7);
        coinsCollectedText.text = PlayerStatsHandler.Instance.GetChapterCoinsPercentage(7);
        socksCollected.text = PlayerStatsHandler.Instance.GetChapterSocksCollected(7).ToString();


        totalTimeText.text = PlayerStatsHandler.Instance.FormatTotalTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().totalTime, false);
        totalDeathsText.text = PlayerDataHandler.Instance.GetCurrentSaveFile().totalDeaths.ToString();

        darkWorldBestTimeText.text = PlayerStatsHandler.Instance.GetDarkChapterBestTimeText(7);
        darkWorldBestDeathsText.text = PlayerStatsHandler.Instance.GetDarkChapterBestDeaths(7);
        darkWorldTotalTimeText.text = PlayerStatsHandler.Instance.GetDarkChapterTotalTime(7);
        darkWorldTotalDeathsText.text = PlayerStatsHandler.Instance.GetDarkChapterTotalDeaths(7);

        // Slots 1 to 3 of acquiredSkins choose each sock's sprite; slot 0 is not read here.
        sock1.sprite = PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[1] ? sock1Sprite : sockNotCollected;
        sock2.sprite = PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[2] ? sock2Sprite : sockNotCollected;
        sock3.sprite = PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[3] ? sock3Sprite : sockNotCollected;

        // The challenge icons map, in order, to finishing under the challenge time, full coins and
        // finishing without dying.
        challenge1.sprite = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[7].finishedUnderChallengeTime ? challengeCompleted : challengeNotCompleted;
        // Exact float comparison: a stored 99.9 shows as not completed.
        challenge2.sprite = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[7].coinsCollectedPercentage == 100f ? challengeCompleted : challengeNotCompleted;
        challenge3.sprite = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[7].finishedWithoutDying ? challengeCompleted : challengeNotCompleted;
    }
}
