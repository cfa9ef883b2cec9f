/*
 * Holds one level's best time, deaths, total time and coins.
 */
using UnityEngine;

public class LevelStat
{
    public int levelIndex;
    public float bestTime;
    public int totalDeaths;
    public float totalTime;
    public int coinsCollected;
}
