/*
 * Fills one row of a leaderboard panel with the entry at index in the list chosen by
 * displayedLeaderboard. Update retries every frame until that entry exists, then writes it once
 * and stops, so later downloads do not change a filled row. Until then, a Local row shows a
 * placeholder first place with the saved arcade high score and other rows stay blank. Header rows
 * are never written.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUIElement : MonoBehaviour
{
    public bool isHeader;
    public LeaderboardDisplayType displayedLeaderboard;
    public int index;
    public Text rankText;
    public Text gamerTagText;
    public Text scoreText;

    LeaderboardElement currentEntry;
    bool gotEntry = false;

    void Update()
    {
        if (!isHeader && !gotEntry)
        {
            currentEntry = GetEntry();
            if (currentEntry != null)
            {
                // Rank is Steam's global rank, e.g. 42 shows as #42.
                rankText.text = "#" + currentEntry.Rank;
                gamerTagText.text = currentEntry.GamerTag;
                scoreText.text = currentEntry.Score.ToString();
                gotEntry = true;
            }
            else if (displayedLeaderboard == LeaderboardDisplayType.Local)
            {
                rankText.text = "#1";
                gamerTagText.text = "MINA";
                scoreText.text = DataManager.saveData.arcadeHighScore.ToString();
            }
            else
            {
                rankText.text = "";
                gamerTagText.text = "";
                scoreText.text = "";
            }
        }
    }

    LeaderboardElement GetEntry()
    {
        // Before the board is found every row gets null and shows its placeholder.
        if (!Leaderboard.IsInitialized)
            return null;

        if (displayedLeaderboard == LeaderboardDisplayType.Friend)
        {
            // An index past the end, e.g. index 7 when only 5 friends came back, yields null and
            // the row keeps waiting.
            if (index < Leaderboard.friendLeaderboard.Count)
            {
                return Leaderboard.friendLeaderboard[index];
            }
        }
        else if (displayedLeaderboard == LeaderboardDisplayType.Global)
        {
            if (index < Leaderboard.globalLeaderboard.Count)
            {
                return Leaderboard.globalLeaderboard[index];
            }
        }
        else if (displayedLeaderboard == LeaderboardDisplayType.Local)
        {
            if (index < Leaderboard.localLeaderboard.Count)
            {
                return Leaderboard.localLeaderboard[index];
            }
        }
        else
        {
            if (index < Leaderboard.displayedLeaderboard.Count)
            {
                return Leaderboard.displayedLeaderboard[index];
            }
        }
        return null;
    }
}
