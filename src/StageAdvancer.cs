/*
 * Loads the next scene in the background as soon as the object starts, picking it from the static
 * NextStage index, and lets it take over only after a fade. With activateImmediately set, the fade
 * plays first and the scene activates as soon as it loads. Otherwise the loaded scene is held
 * until ProgressToStage runs, either from outside or from Update once autoAdvanceAfterSeconds have
 * passed since Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using FMODUnity;

public class StageAdvancer : MonoBehaviour
{
    public static int NextStage;
    public static bool GotBikeUnlock;
    public Transform map;
    public Animator transitionAnimator;
    public bool activateImmediately;
    public float autoAdvanceAfterSeconds;
    public string[] sceneNames;
    public string defaultScene = "00_title";
    public GameObject[] stageCards;


    Animator anim;
    AsyncOperation asyncLoad;
    float startTime;
    bool begunLoad;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }
    void Start()
    {
        startTime = Time.time;
        BeginLoad();
    }
    void Update()
    {
        // Zero or less turns off the timed advance, and immediate activation needs none.
        if (begunLoad && autoAdvanceAfterSeconds > 0 && !activateImmediately && Time.time >= startTime + autoAdvanceAfterSeconds)
        {
            ProgressToStage();
        }
    }
    void BeginLoad()
    {
        begunLoad = true;
        if (anim != null) anim.SetInteger("NextStage", NextStage);
        // NextStage is one-based: 2 loads sceneNames[1], while 0 or any value past the array falls
        // back to defaultScene.
        if (NextStage > 0 && NextStage <= sceneNames.Length)
        {
            StartCoroutine(LoadNextStage(sceneNames[NextStage - 1], activateImmediately));
        }
        else
        {
            StartCoroutine(LoadNextStage(defaultScene, activateImmediately));
        }
    }

    public void ProgressToStage()
    {
        // Until the load coroutine creates the operation, at least a frame after Start, calls do
        // nothing.
        if (asyncLoad != null)
        {
            StartCoroutine(FadeOut());
        }
    }

    public void ShowStageCard(int stage)
    {
        // Stage numbers are one-based like NextStage, and out-of-range numbers are ignored.
        if (stage < 1 || stage > stageCards.Length)
        {
            return;
        }
        stageCards[stage - 1].SetActive(true);
    }


    IEnumerator FadeOut()
    {
        transitionAnimator.SetTrigger("FadeOut");
        yield return new WaitForSecondsRealtime(GameMenu.FADEOUT_TIME);
        asyncLoad.allowSceneActivation = true;
    }
    IEnumerator LoadNextStage(string nextScene, bool allowActivation = false)
    {
        yield return null;

        if (allowActivation)
        {
            transitionAnimator.SetTrigger("FadeOut");

            yield return new WaitForSecondsRealtime(GameMenu.FADEOUT_TIME);
        }

        asyncLoad = SceneManager.LoadSceneAsync(nextScene);
        asyncLoad.allowSceneActivation = allowActivation;
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
}
