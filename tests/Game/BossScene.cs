using System;
using System.Reflection;
using FMOD.Studio;
using UnityEngine;

/// <summary>
/// The boss fights' stage: road, player, music and score, without the story waves, and a boss prefab to fill.
/// </summary>
public static class BossScene
{
    public static Stage Build()
    {
        var stage = new Stage();
        stage.AddRoad(6000f);
        stage.AddPlayer();
        stage.Music = Stage.Add<FMODMusicManager>(stage.Obj("Music"));
        stage.Score = Stage.Add<ScoreEvaluator>(stage.Obj("Score"));
        stage.Score.comboMeter = stage.Meter("ComboMeter", stage.Score.gameObject);
        return stage;
    }

    /// <summary>
    /// A boss prefab as its scene holds it: a path follower with a part manager, and a body with an animator and
    /// the given scripts. Returns the body.
    /// </summary>
    public static GameObject Boss(Stage stage, params Type[] scripts)
    {
        var root = stage.Prefab("Boss", typeof(Follower), typeof(EnemyPartManager));
        var body = stage.Obj("Body", root, "Enemy");
        body.AddComponent<Rigidbody>().useGravity = false;
        body.AddComponent<Animator>();
        foreach (var type in scripts) Stage.Fill(body.AddComponent(type));
        return body;
    }

    /// <summary>The music event FMOD is playing.</summary>
    public static EventInstance Playing(Stage stage) =>
        (EventInstance)typeof(FMODMusicManager).GetField("music", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stage.Music);

    public static FMODMarker Section(Stage stage)
    {
        Playing(stage).getParameterByName("Section", out float section);
        return (FMODMarker)section;
    }
}
