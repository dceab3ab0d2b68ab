/*
 * Adds one to the total spin count kept in PlayerPrefs, then saves.
 */
using UnityEngine;

public static class SpinCounter
{
    public static void AddSpin()
    {
        PlayerPrefs.SetInt(Player.TOTAL_SPIN, PlayerPrefs.GetInt(Player.TOTAL_SPIN, 0) + 1);
        PlayerPrefs.Save();
    }
}
