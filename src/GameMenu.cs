/*
 * Drives the title and in-game menus. It handles a pause overlay toggled by the hand's pause
 * input, submenus reached by swapping which GameObject is active, and the death and level-complete
 * screens, as well as every scene load. Overlays open and close through the Animator's "Open"
 * bool, and the show and hide coroutines wait until MenuOpenComplete or MenuCloseComplete is
 * called before they fill the canvas or hide it. currentMenu holds the visible panel, and its
 * MenuInfo.previousMenu drives back navigation. Load requests are ignored once asyncLoad is set,
 * and most transitions fire "FadeOut" and wait FADEOUT_TIME first.
 */
using TheHunter.Common;
using TheHunter.Scripting.Player;
using TheHunter.Scripting.Stages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using System.Collections;


public class GameMenu: MonoBehaviour
{
	private const int MAX_SCENE_INDEX = 7;

	private const int MAIN_SCENE_INDEX = 0;

	private const string LOADING_SCENE = "XX_LoadScene";

	private const string MAIN_SCENE = "00_title";

	private const string TUTORIAL_SCENE = "00_Tutorial";

	private const string FIRST_SCENE = "01_Downtown";

	/// <summary>
	/// Waited with WaitForSecondsRealtime, so the fade delay is unaffected by Time.timeScale.
	/// </summary>
	public const float FADEOUT_TIME = 1.75f;

	[Header("Death Variables")]
	public float waitToDisplayRestart = 14f;

	public float waitToDisplayScore = 6.5f;

	public float afterFadeWait = 2f;

	/// <summary>
	/// Not set by this class. Update treats it as a back or close request and clears it only once
	/// it has been acted on.
	/// </summary>
	public static bool closeTriggered;

	public bool isDemo;

	public GameObject canvas;

	public Animator transitionAnimator;

	public GameObject mainMenu;

	public GameObject playMenu;

	public GameObject levelSelectMenu;

	public GameObject bikeSelectMenu;

	public GameObject bikeSettingsMenu;

	public GameObject optionsMenu;

	public GameObject handMenu;

	public GameObject quitPromptMenu;

	public GameObject controlsMenu;

	public GameObject hintssMenu;

	public GameObject creditsMenu;

	public GameObject bikeSelectButton;

	public GameObject exitPromptMenu;

	public GameObject skipVideoMenu;

	public AudioClip closeMainMenuSound;

	public AudioClip closeSubMenuSound;

	/// <summary>
	/// When set, Start opens the main menu at once and Update ignores all pause and back input.
	/// </summary>
	public bool preventClose;

	public GameObject restartStageDisplay;

	public GameObject restartDescription;

	public GameObject restartCancelButton;

	public GameObject restartQuitButton;

	public GameObject restartCheckpointButton;

	public UnityEvent restartEvents;

	public UnityEvent restartCheckpointEvents;

	[Header("Stage Complete Variables")]
	public string nextStage;

	public GameObject levelCompleteOverlay;

	public GameObject levelCompleteTally;

	[Header("Start Game Variables")]
	public AudioClip startupRev;

	public AudioSource startupSource;

	[Header("Dead Drop Menu Variables")]
	public GameObject deadDropMenu;

	public GameObject incomingCallMenu;

	public GameObject postCallMenu;

	public GameObject intelMenu;

	public GameObject videoContainer;

	public VideoPlayer videoA;

	public VideoPlayer videoB;

	private MenuInfo currentMenu;

	private Animator menuAnimator;

	private AudioSource menuSource;

	private AsyncOperation asyncLoad;

	/// <summary>
	/// Set by MenuOpenComplete and MenuCloseComplete. OpenMenu and CloseMenu preset them when the
	/// animator is already in the requested state, so the waiting coroutine does not spin forever.
	/// </summary>
	private bool menuOpenComplete;

	private bool menuCloseComplete;

	/// <summary>
	/// Blocks all of Update's input handling. Died and LevelComplete set it and nothing here clears
	/// it.
	/// </summary>
	private bool pausePrevent;

	private bool paused;

	/// <summary>
	/// True while a show or hide coroutine runs, so pause presses are ignored until it finishes.
	/// </summary>
	private bool pausing;

	private bool pauseOnReturn;

	private void OnEnable()
	{
		if (videoA != null)
		{
			// Both players report their end to CallEnded. OnDisable removes the handlers so that
			// re-enabling the object does not subscribe them twice.
			videoA.loopPointReached += CallEnded;
		}
		if (videoB != null)
		{
			videoB.loopPointReached += CallEnded;
		}
	}

	private void OnDisable()
	{
		if (videoA != null)
		{
			videoA.loopPointReached -= CallEnded;
		}
		if (videoB != null)
		{
			videoB.loopPointReached -= CallEnded;
		}
	}

	private void Awake()
	{
		menuAnimator = GetComponent<Animator>();
		menuSource = GetComponent<AudioSource>();
	}

	private void Start()
	{
		Slomo.EndPause();
		pausePrevent = preventClose;
		HideAllMenus();
		Hand.menuOpen = preventClose;
		if (preventClose)
		{
			StartCoroutine(ShowMainMenu());
		}
	}

	private void Update()
	{
		// Input is skipped when blocked, during an open or close transition, or when the headset
		// lacks VR or input focus.
		if (pausePrevent || pausing || !HMDEvents.HasVrFocus || !HMDEvents.HasInputFocus)
		{
			return;
		}
		// The pause button toggles: while paused it closes the overlay, otherwise it opens it.
		if (Hand.pausePressed)
		{
			if (paused)
			{
				CloseMainMenu();
			}
			else
			{
				OpenMainMenu();
			}
		}
		// With no current menu, closeTriggered stays set and takes effect once a menu becomes
		// current.
		if (!closeTriggered || !(currentMenu != null))
		{
			return;
		}
		// A submenu with a previousMenu steps back one level, while a top-level menu closes the
		// whole overlay.
		if (currentMenu.previousMenu != null)
		{
			GoBack();
		}
		else
		{
			CloseMainMenu();
		}
		closeTriggered = false;
	}

	public void GoBack()
	{
		currentMenu.gameObject.SetActive(value: false);
		currentMenu.previousMenu.SetActive(value: true);
		// previousMenu must carry a MenuInfo, because currentMenu becomes that component.
		currentMenu = currentMenu.previousMenu.GetComponent<MenuInfo>();
		menuSource.clip = closeSubMenuSound;
		menuSource.Play();
	}

	public void CloseMainMenu()
	{
		pausing = true;
		StartCoroutine(HideMainMenu());
	}

	public void OpenMainMenu()
	{
		pausing = true;
		Slomo.BeginPause(true);
		StartCoroutine(ShowMainMenu());
	}

	public void LevelComplete()
	{
		pausePrevent = true;
		// The next stage starts loading in the background with activation off while the tally
		// appears after waitToDisplayScore; ConfirmNextScene later switches to it.
		BeginAdvanceStage();
		StartCoroutine(ShowLevelComplete());
	}

	public void Died()
	{
		// StartCoroutine fails on an inactive object, so an inactive menu ignores the death.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		pausePrevent = true;
		StartCoroutine(ShowRestartStage(withDescription: false));
	}

	public void OpenPlayMenu()
	{
		mainMenu.SetActive(value: false);
		playMenu.SetActive(value: true);
		// Each Open method hides its parent panel, shows the target and makes it current, and
		// backing out relies on the target's MenuInfo.previousMenu.
		currentMenu = playMenu.GetComponent<MenuInfo>();
	}

	public void OpenBikeSelectMenu()
	{
		currentMenu.gameObject.SetActive(value: false);
		bikeSelectMenu.SetActive(value: true);
		currentMenu = bikeSelectMenu.GetComponent<MenuInfo>();
	}

	public void OpenBikeSettings()
	{
		mainMenu.SetActive(value: false);
		bikeSettingsMenu.SetActive(value: true);
		currentMenu = bikeSettingsMenu.GetComponent<MenuInfo>();
	}

	public void OpenOptions()
	{
		mainMenu.SetActive(value: false);
		optionsMenu.SetActive(value: true);
		currentMenu = optionsMenu.GetComponent<MenuInfo>();
	}

	public void OpenHandMenu()
	{
		mainMenu.SetActive(value: false);
		handMenu.SetActive(value: true);
		currentMenu = handMenu.GetComponent<MenuInfo>();
	}

	public void OpenLevelSelect()
	{
		playMenu.SetActive(value: false);
		levelSelectMenu.SetActive(value: true);
		currentMenu = levelSelectMenu.GetComponent<MenuInfo>();
	}

	public void ShowRestartPrompt()
	{
		mainMenu.SetActive(value: false);
		restartStageDisplay.SetActive(value: true);
		restartDescription.SetActive(value: true);
		restartCancelButton.SetActive(value: true);
		restartQuitButton.SetActive(value: false);
		// Opened from pause, this prompt shows cancel and hides quit, which is the reverse of the
		// death screen. The checkpoint button appears only when ScoreEvaluator reports a
		// checkpoint.
		restartCheckpointButton.SetActive(ScoreEvaluator.HasCheckpoint());
		currentMenu = restartStageDisplay.GetComponent<MenuInfo>();
	}

	public void ShowQuitPrompt()
	{
		mainMenu.SetActive(value: false);
		quitPromptMenu.SetActive(value: true);
		currentMenu = quitPromptMenu.GetComponent<MenuInfo>();
	}

	public void OpenControls()
	{
		mainMenu.SetActive(value: false);
		controlsMenu.SetActive(value: true);
		currentMenu = controlsMenu.GetComponent<MenuInfo>();
	}

	public void OpenHints()
	{
		mainMenu.SetActive(value: false);
		hintssMenu.SetActive(value: true);
		currentMenu = hintssMenu.GetComponent<MenuInfo>();
	}

	public void OpenCredits()
	{
		mainMenu.SetActive(value: false);
		creditsMenu.SetActive(value: true);
		currentMenu = creditsMenu.GetComponent<MenuInfo>();
	}

	public void ShowExitPrompt()
	{
		mainMenu.SetActive(value: false);
		exitPromptMenu.SetActive(value: true);
		currentMenu = exitPromptMenu.GetComponent<MenuInfo>();
	}

	public void OpenOptionsDeadDrop()
	{
		deadDropMenu.SetActive(value: false);
		optionsMenu.SetActive(value: true);
		currentMenu = optionsMenu.GetComponent<MenuInfo>();
		// Overwrites previousMenu on a shared panel so that back returns to the dead drop menu;
		// the change stays on that MenuInfo afterwards.
		currentMenu.previousMenu = deadDropMenu;
	}

	public void OpenBikeSelectDeadDrop()
	{
		deadDropMenu.SetActive(value: false);
		bikeSelectMenu.SetActive(value: true);
		currentMenu = bikeSelectMenu.GetComponent<MenuInfo>();
		currentMenu.previousMenu = deadDropMenu;
	}

	public void OpenBikeSettingsDeadDrop()
	{
		deadDropMenu.SetActive(value: false);
		bikeSettingsMenu.SetActive(value: true);
		currentMenu = bikeSettingsMenu.GetComponent<MenuInfo>();
		currentMenu.previousMenu = deadDropMenu;
	}

	public void OpenSkipMenu()
	{
		playMenu.SetActive(value: false);
		skipVideoMenu.SetActive(value: true);
		currentMenu = skipVideoMenu.GetComponent<MenuInfo>();
	}

	public void OpenIntelMenu()
	{
		deadDropMenu.SetActive(value: false);
		intelMenu.SetActive(value: true);
		currentMenu = intelMenu.GetComponent<MenuInfo>();
	}

	public void MenuOpenComplete()
	{
		menuOpenComplete = true;
	}

	public void MenuCloseComplete()
	{
		menuCloseComplete = true;
	}

	public void BeginLoadFirstScene()
	{
		if (asyncLoad == null)
		{
			StartCoroutine(LoadFirstStage());
		}
	}

	public void BeginAdvanceStage(bool activate = false)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		// Increments first, so with nextStage empty a value such as 3 then loads "XX_LoadScene".
		StageAdvancer.NextStage++;
		BeginLoadStage(activate);
	}

	public void BeginLoadStage(bool activate = false)
	{
		if (asyncLoad == null)
		{
			// Order of choice: an explicit nextStage name unless in demo mode, then the title when
			// NextStage is 0 or below or in demo mode, else the loading scene. For example,
			// NextStage -1 with an empty nextStage loads the title.
			if (!string.IsNullOrEmpty(nextStage) && !isDemo)
			{
				StartCoroutine(LoadNextStage(nextStage, activate));
			}
			else if (StageAdvancer.NextStage <= MAIN_SCENE_INDEX || isDemo)
			{
				StartCoroutine(LoadNextStage("00_title", activate));
			}
			else
			{
				StartCoroutine(LoadNextStage("XX_LoadScene", activate));
			}
		}
	}

	public void ConfirmNextScene()
	{
		// Activates a scene that was loaded with activation held back. Without a pending load,
		// only the wave reset happens.
		WaveHandler.ResetCheckpointWave();
		if (asyncLoad != null)
		{
			StartCoroutine(FadeOut());
		}
	}

	public void RestartStage()
	{
		Slomo.EndPause();
		Hand.menuOpen = false;
		ScoreEvaluator.runFromCheckpoint = false;
		StartCoroutine(Restart(fromCheckpoint: false));
	}

	public void RestartAtCheckpoint()
	{
		Slomo.EndPause();
		Hand.menuOpen = false;
		ScoreEvaluator.runFromCheckpoint = true;
		StartCoroutine(Restart(fromCheckpoint: true));
	}

	public void QuitToMain()
	{
		Slomo.EndPause();
		Hand.menuOpen = false;
		ScoreEvaluator.ClearCurrentScore();
		StartCoroutine(LoadTitleStage());
	}

	public void ExitGame()
	{
		Application.Quit();
	}

	public void BeginVideoCall()
	{
		incomingCallMenu.SetActive(value: false);
		postCallMenu.SetActive(value: false);
		videoContainer.SetActive(value: true);
	}

	public void GotoPostVideoMenu()
	{
		incomingCallMenu.SetActive(value: false);
		videoContainer.SetActive(value: false);
		postCallMenu.SetActive(value: true);
	}

	public void PlayStartupAudio()
	{
		startupSource.clip = startupRev;
		startupSource.loop = false;
		startupSource.Play();
	}

	public void PlayStartupAudio(float delayTime)
	{
		StartCoroutine(DelayedStartupAudio(delayTime));
	}

	public void CallEnded(VideoPlayer vp)
	{
		skipVideoMenu.SetActive(value: false);
		// On the title scene the end of the call starts a new game; elsewhere it moves to the
		// post-call menu.
		if (SceneManager.GetActiveScene().name.Contains("00_title"))
		{
			BeginLoadFirstScene();
		}
		else
		{
			GotoPostVideoMenu();
		}
	}

	public void SkipVideo()
	{
		skipVideoMenu.SetActive(value: false);
		videoContainer.SetActive(value: false);
		// Passes null because CallEnded does not read its argument.
		CallEnded(null);
	}

	private void OpenMenu()
	{
		canvas.SetActive(value: true);
		// If "Open" is already true, no transition will report completion, so the flag is set
		// immediately. Otherwise it is cleared until MenuOpenComplete is called.
		menuOpenComplete = menuAnimator.GetBool("Open");
		menuAnimator.SetBool("Open", value: true);
		Hand.menuOpen = true;
	}

	private void CloseMenu()
	{
		menuCloseComplete = !menuAnimator.GetBool("Open");
		menuAnimator.SetBool("Open", value: false);
		// Panels disappear at once while the closing animation is still playing.
		HideAllMenus();
		menuSource.clip = closeMainMenuSound;
		menuSource.Play();
	}

	private void HideAllMenus()
	{
		mainMenu.SetActive(value: false);
		playMenu.SetActive(value: false);
		bikeSelectMenu.SetActive(value: false);
		bikeSettingsMenu.SetActive(value: false);
		optionsMenu.SetActive(value: false);
		quitPromptMenu.SetActive(value: false);
		controlsMenu.SetActive(value: false);
		hintssMenu.SetActive(value: false);
		creditsMenu.SetActive(value: false);
		levelSelectMenu.SetActive(value: false);
		handMenu.SetActive(value: false);
		exitPromptMenu.SetActive(value: false);
		restartStageDisplay.SetActive(value: false);
		levelCompleteOverlay.SetActive(value: false);
		levelCompleteTally.SetActive(value: false);
	}

	public void UnlockEverything()
	{
		DataManager.saveData.unlockedCoreAI = true;
		DataManager.saveData.unlockedCyborg = true;
		DataManager.saveData.unlockedScarab = true;
		DataManager.saveData.unlockedSpartan = true;
		// A value of 7 opens every stage index below 7 in LevelSelectMenu's lock check.
		DataManager.saveData.highestClearedStage = 7;
		DataManager.Save();
	}

	private IEnumerator FadeOut()
	{
		transitionAnimator.SetTrigger("FadeOut");
		yield return new WaitForSecondsRealtime(FADEOUT_TIME);
		// Releases the activation held back by LoadNextStage, letting the pending load finish.
		asyncLoad.allowSceneActivation = true;
	}

	private IEnumerator LoadNextStage(string nextScene, bool allowActivation = false)
	{
		// With activation, it fades and then loads straight into the scene. Without it, the load
		// waits in the background; isDone stays false until allowSceneActivation becomes true
		// through FadeOut.
		if (allowActivation)
		{
			transitionAnimator.SetTrigger("FadeOut");
			yield return new WaitForSecondsRealtime(FADEOUT_TIME);
		}
		else
		{
			yield return new WaitForSecondsRealtime(0.1f);
		}
		asyncLoad = SceneManager.LoadSceneAsync(nextScene);
		asyncLoad.allowSceneActivation = allowActivation;
		while (!asyncLoad.isDone)
		{
			yield return null;
		}
	}

	private IEnumerator Restart(bool fromCheckpoint)
	{
		transitionAnimator.SetTrigger("FadeOut");
		yield return new WaitForSecondsRealtime(FADEOUT_TIME);
		// A checkpoint restart keeps checkpoint progress and reapplies checkpoint power-ups, while
		// a full restart resets the checkpoint wave. Both reload the active scene by name.
		if (fromCheckpoint)
		{
			ScoreEvaluator.CheckpointDeath();
			Player.AssignCheckpointPowerups();
			restartCheckpointEvents?.Invoke();
		}
		else
		{
			WaveHandler.ResetCheckpointWave();
			restartEvents?.Invoke();
		}
		PlayerFollower.ResetTravelDistance();
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	private IEnumerator LoadTitleStage()
	{
		transitionAnimator.SetTrigger("FadeOut");
		WaveHandler.ResetCheckpointWave();
		yield return new WaitForSecondsRealtime(FADEOUT_TIME);
		SceneManager.LoadScene("00_title");
	}

	private IEnumerator LoadFirstStage()
	{
		transitionAnimator.SetTrigger("FadeOut");
		yield return new WaitForSecondsRealtime(FADEOUT_TIME);
		StageAdvancer.NextStage = 1;
		DataManager.deathlessRun = true;
		ScoreEvaluator.ClearCurrentScore();
		PlayerFollower.ResetTravelDistance();
		string scene = "XX_LoadScene";
		// Runs the tutorial first when it is enabled, otherwise the loading scene.
		if (DataManager.saveData.tutorialOn)
		{
			scene = "00_Tutorial";
		}
		asyncLoad = SceneManager.LoadSceneAsync(scene);
		// Loading overlaps the engine rev and afterFadeWait, and activation is released only after
		// that wait.
		asyncLoad.allowSceneActivation = false;
		startupSource.clip = startupRev;
		startupSource.loop = false;
		startupSource.Play();
		yield return new WaitForSecondsRealtime(afterFadeWait);
		asyncLoad.allowSceneActivation = true;
		while (!asyncLoad.isDone)
		{
			yield return null;
		}
	}

	private IEnumerator HideMainMenu()
	{
		CloseMenu();
		while (!menuCloseComplete)
		{
			yield return null;
		}
		Hand.menuOpen = false;
		canvas.SetActive(value: false);
		Slomo.EndPause();
		pausing = false;
		// Cleared only after the close completes, so pause input stays ignored until then.
		paused = false;
	}

	private IEnumerator ShowMainMenu()
	{
		OpenMenu();
		while (!menuOpenComplete)
		{
			yield return null;
		}
		mainMenu.SetActive(value: true);
		// The bike select button is managed only on the title scene; in other scenes it keeps its
		// current state.
		if (SceneManager.GetActiveScene().name == "00_title")
		{
			if (DataManager.BikeSelectionAvailable())
			{
				bikeSelectButton.SetActive(value: true);
			}
			else
			{
				bikeSelectButton.SetActive(value: false);
			}
		}
		currentMenu = mainMenu.GetComponent<MenuInfo>();
		pausing = false;
		paused = true;
	}

	private IEnumerator ShowLevelComplete()
	{
		// Unlike the other delays, this uses scaled time, so a slowed Time.timeScale stretches it.
		yield return new WaitForSeconds(waitToDisplayScore);
		OpenMenu();
		while (!menuOpenComplete)
		{
			yield return null;
		}
		levelCompleteOverlay.SetActive(value: true);
		levelCompleteTally.SetActive(value: true);
		currentMenu = levelCompleteOverlay.GetComponent<MenuInfo>();
	}

	private IEnumerator ShowRestartStage(bool withDescription)
	{
		yield return new WaitForSecondsRealtime(waitToDisplayRestart);
		OpenMenu();
		while (!menuOpenComplete)
		{
			yield return null;
		}
		restartStageDisplay.SetActive(value: true);
		// The death screen hides cancel and shows quit, and it never shows the description because
		// Died passes false.
		restartDescription.SetActive(withDescription);
		restartCancelButton.SetActive(value: false);
		restartQuitButton.SetActive(value: true);
		restartCheckpointButton.SetActive(ScoreEvaluator.HasCheckpoint());
		currentMenu = restartStageDisplay.GetComponent<MenuInfo>();
	}

	private IEnumerator DelayedStartupAudio(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		PlayStartupAudio();
	}
}
