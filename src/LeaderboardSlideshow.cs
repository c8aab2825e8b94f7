/*
 * Cycles the shared displayed leaderboard through the global, around-user and friends lists every
 * switchInterval seconds, and shows the offline screen whenever the leaderboard is not
 * initialized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class LeaderboardSlideshow : MonoBehaviour
{
    public float switchInterval = 5f;
    public GameObject offlineScreen;

    int currentScreenIndex = 0;

    void Start()
    {
        // The coroutine raises the index before its first wait, so the around-user list is shown
        // first.
        StartCoroutine(SwitchScreen());
        // Asks for fresh lists; this does nothing while the leaderboard is not initialized.
        Leaderboard.GetLeaderboardResults();
    }

    void Update()
    {
        if (offlineScreen != null)
        {
            if (offlineScreen.activeSelf && Leaderboard.IsInitialized)
            {
                offlineScreen.SetActive(false);
            }
            else if (!offlineScreen.activeSelf && !Leaderboard.IsInitialized)
            {
                offlineScreen.SetActive(true);
            }
        }

        switch (currentScreenIndex % 3)
        {
            case 0:
                // Only the list reference is assigned, and the handlers refill the same lists in
                // place, so later downloads appear without reassigning.
                Leaderboard.displayedLeaderboard = Leaderboard.globalLeaderboard;
                break;
            case 1:
                Leaderboard.displayedLeaderboard = Leaderboard.localLeaderboard;
                break;
            case 2:
                Leaderboard.displayedLeaderboard = Leaderboard.friendLeaderboard;
                break;
        }
    }

    IEnumerator SwitchScreen()
    {
        while (true)
        {
            ++currentScreenIndex;
            yield return new WaitForSeconds(switchInterval);
        }
    }
}
