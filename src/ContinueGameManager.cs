/*
 * Sets up the title screen's continue option from the saved checkpoint and, when continue is
 * chosen, restores the checkpoint loadout before loading the stage that follows that checkpoint.
 * Start only changes what is visible. In demo mode it hides both continue and level select.
 * Otherwise continue shows only when a checkpoint is saved, together with the one stage button
 * that matches it. Continue reads the same DataManager save data and hands the load to
 * GameMenu.BeginLoadStage, so the player's statics are set before the new scene starts loading.
 */
using TheHunter.Scripting.Stages;
using UnityEngine;

public class ContinueGameManager : MonoBehaviour
{
	public GameMenu menuController;
	public GameObject continueButton;
	public GameObject levelSelectButton;
	/// <summary>
	/// Buttons are matched to checkpoints by index, Industrial at 0 through Outskirts at 5; any
	/// button past index 5 is hidden whenever a checkpoint is saved.
	/// </summary>
	public GameObject[] stageButtons;

	private void Start()
	{
		if (menuController.isDemo)
		{
			levelSelectButton.SetActive(value: false);
			continueButton.SetActive(value: false);
		}
		else if (DataManager.SavedCheckpoint != StageCheckpoint.None)
		{
			continueButton.SetActive(value: true);
			for (int i = 0; i < stageButtons.Length; i++)
			{
				// Only the index belonging to the saved checkpoint stays active; for example, a
				// saved Coast checkpoint shows stageButtons[2] and hides all the others.
				if ((DataManager.SavedCheckpoint == StageCheckpoint.Industrial && i == 0) || (DataManager.SavedCheckpoint == StageCheckpoint.Spaceport && i == 1) || (DataManager.SavedCheckpoint == StageCheckpoint.Coast && i == 2) || (DataManager.SavedCheckpoint == StageCheckpoint.Pitch && i == 3) || (DataManager.SavedCheckpoint == StageCheckpoint.Military && i == 4) || (DataManager.SavedCheckpoint == StageCheckpoint.Outskirts && i == 5))
				{
					stageButtons[i].SetActive(value: true);
				}
				else
				{
					stageButtons[i].SetActive(value: false);
				}
			}
		}
		else
		{
			continueButton.SetActive(value: false);
		}
	}

	public void Continue()
	{
		// God mode is only ever switched on here, so a godMode value already set to true stays
		// true even when continueGodMode is false.
		if (DataManager.saveData.continueGodMode)
		{
			DataManager.saveData.godMode = true;
		}
		// A continue from a save that recorded a death no longer counts as a deathless run.
		DataManager.deathlessRun = !DataManager.saveData.continueHadDied;
		ScoreEvaluator.SetContinueScore(DataManager.saveData.checkpointScore);
		Player.SidearmPowerUp = (PowerUpType)DataManager.saveData.checkpointSidearmPower;
		Player.GrenadeCount = DataManager.saveData.checkpointGrenade;
		Player.MissileCount = DataManager.saveData.checkpointMissiles;
		// The main gun list is rebuilt from four saved slots; a slot holding BaseFiring is empty and
		// is skipped.
		Player.MainGunPowerUps.Clear();
		if (DataManager.saveData.checkpointGunPower1 != (int)PowerUpType.BaseFiring)
		{
			Player.MainGunPowerUps.Add((PowerUpType)DataManager.saveData.checkpointGunPower1);
		}
		if (DataManager.saveData.checkpointGunPower2 != (int)PowerUpType.BaseFiring)
		{
			Player.MainGunPowerUps.Add((PowerUpType)DataManager.saveData.checkpointGunPower2);
		}
		if (DataManager.saveData.checkpointGunPower3 != (int)PowerUpType.BaseFiring)
		{
			Player.MainGunPowerUps.Add((PowerUpType)DataManager.saveData.checkpointGunPower3);
		}
		if (DataManager.saveData.checkpointGunPower4 != (int)PowerUpType.BaseFiring)
		{
			Player.MainGunPowerUps.Add((PowerUpType)DataManager.saveData.checkpointGunPower4);
		}
		// Each checkpoint maps to the stage after it, Industrial to 2 up through Outskirts to 7.
		// NextStage must be set before BeginLoadStage, because when GameMenu.nextStage is empty
		// BeginLoadStage uses it to choose between the title and the loading scene. Any other
		// checkpoint value restores the loadout but starts no load.
		if (DataManager.SavedCheckpoint == StageCheckpoint.Industrial)
		{
			StageAdvancer.NextStage = 2;
			menuController.BeginLoadStage(activate: true);
		}
		else if (DataManager.SavedCheckpoint == StageCheckpoint.Spaceport)
		{
			StageAdvancer.NextStage = 3;
			menuController.BeginLoadStage(activate: true);
		}
		else if (DataManager.SavedCheckpoint == StageCheckpoint.Coast)
		{
			StageAdvancer.NextStage = 4;
			menuController.BeginLoadStage(activate: true);
		}
		else if (DataManager.SavedCheckpoint == StageCheckpoint.Pitch)
		{
			StageAdvancer.NextStage = 5;
			menuController.BeginLoadStage(activate: true);
		}
		else if (DataManager.SavedCheckpoint == StageCheckpoint.Military)
		{
			StageAdvancer.NextStage = 6;
			menuController.BeginLoadStage(activate: true);
		}
		else if (DataManager.SavedCheckpoint == StageCheckpoint.Outskirts)
		{
			StageAdvancer.NextStage = 7;
			menuController.BeginLoadStage(activate: true);
		}
	}
}
