/*
 * Backs a level select screen that cycles through stages, game modes and music tracks, then hands
 * the chosen scene name to GameMenu to load. Stage indices below 7 stay locked until cleared, as
 * recorded by highestClearedStage. The chosen track is published through the static PlayedTrack.
 */
using UnityEngine;
using UnityEngine.UI;
using TheHunter.Scripting.Stages;

[System.Serializable]
public class LevelSelectStage
{
	public string displayName;

	public string sceneName;

	public GameObject stageIcon;
}

[System.Serializable]
public class GameModeDescription
{
	public string modeName;

	public string modeDescription;
}

[System.Serializable]
public class MusicTrack
{
	public string trackName;

	public string trackResourcePath;
}

public class LevelSelectMenu : MonoBehaviour
{
	public GameMenu menuController;

	public LevelSelectStage[] stageList;

	public MusicTrack[] musicList;

	public GameModeDescription[] gameModes;

	public Text stageLabel;

	public Text musicLabel;

	public Text gameTypeLabel;

	public Text description;

	public GameObject musicSelector;

	private int stageid;

	private int modeId;

	private int trackId;

	/// <summary>
	/// Static, so other scripts can read the choice without a reference to this menu.
	/// </summary>
	public static MusicTrack PlayedTrack { get; private set; }

	private void Start()
	{
		// With nothing cleared, the selection starts on index 7 instead of the locked index 0.
		if (DataManager.saveData.highestClearedStage == 0 && stageList.Length > 7)
		{
			stageList[stageid].stageIcon.SetActive(value: false);
			stageid = 7;
			stageLabel.text = stageList[stageid].displayName;
			stageList[stageid].stageIcon.SetActive(value: true);
		}
	}

	public void StartSelected()
	{
		DataManager.deathlessRun = false;
		// Any mode whose name contains "Cruis" loads the scene's variant with the "_cruising"
		// suffix.
		if (gameModes[modeId].modeName.Contains("Cruis"))
		{
			menuController.nextStage = stageList[stageid].sceneName + "_cruising";
		}
		else
		{
			menuController.nextStage = stageList[stageid].sceneName;
		}
		// With NextStage at -1, BeginLoadStage loads the nextStage name set above, or the title in
		// demo mode.
		StageAdvancer.NextStage = -1;
		menuController.BeginLoadStage(activate: true);
	}

	public void CycleStage(bool nextStage)
	{
		stageList[stageid].stageIcon.SetActive(value: false);
		stageid += (nextStage ? 1 : (-1));
		if (stageid >= stageList.Length)
		{
			stageid = 0;
		}
		else if (stageid < 0)
		{
			stageid = stageList.Length - 1;
		}
		// Locked indices run from highestClearedStage up to 6. Landing on one jumps forward to 7,
		// or to 0 if the list is that short, or back to the last cleared stage. With 2 cleared,
		// stepping from 1 to 2 jumps to 7, and stepping back from 7 to 6 lands on 1.
		if (stageid >= DataManager.saveData.highestClearedStage && stageid < 7)
		{
			if (nextStage)
			{
				if (stageList.Length > 7)
				{
					stageid = 7;
				}
				else
				{
					stageid = 0;
				}
			}
			else if (DataManager.saveData.highestClearedStage > 0)
			{
				stageid = DataManager.saveData.highestClearedStage - 1;
			}
			else
			{
				stageid = stageList.Length - 1;
			}
		}
		stageLabel.text = stageList[stageid].displayName;
		stageList[stageid].stageIcon.SetActive(value: true);
	}

	public void CycleMode(bool nextMode)
	{
		modeId += (nextMode ? 1 : (-1));
		if (modeId >= gameModes.Length)
		{
			modeId = 0;
		}
		else if (modeId < 0)
		{
			modeId = gameModes.Length - 1;
		}
		// Mode 0 hides the music choice. Other modes publish the current track, but only if the
		// selector is active in the hierarchy.
		musicSelector.SetActive(modeId != 0);
		if (musicSelector.activeInHierarchy)
		{
			PlayedTrack = musicList[trackId];
		}
		gameTypeLabel.text = gameModes[modeId].modeName;
		description.text = gameModes[modeId].modeDescription;
	}

	public void CycleMusicTrack(bool nextTrack)
	{
		trackId += (nextTrack ? 1 : (-1));
		if (trackId >= musicList.Length)
		{
			trackId = 0;
		}
		else if (trackId < 0)
		{
			trackId = musicList.Length - 1;
		}
		musicLabel.text = musicList[trackId].trackName;
		PlayedTrack = musicList[trackId];
	}
}
