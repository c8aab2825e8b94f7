using UnityEngine;

/// <summary>
/// What the scenes of the menu and profile jobs hold beyond the host's stage.
/// </summary>
public abstract class MenuScene : GameTest
{
    /// <summary>Clears what other scenes leave in the game's statics: a pending back press, menu hands, a pause.</summary>
    protected MenuScene()
    {
        GameMenu.closeTriggered = Hand.menuOpen = false;
        Slomo.State = SlowMotionState.Normal;
    }

    /// <summary>The stage, with the collider the sidearm lasers' splash carries in the scene.</summary>
    protected static Stage BuildStage()
    {
        var stage = Stage.Build();
        foreach (var gun in new[] { stage.RightGun, stage.LeftGun }) gun.GetComponent<Sidearm>().laserBeam.GetComponent<Beam>().splash.gameObject.AddComponent<SphereCollider>();
        return stage;
    }

    /// <summary>GameMenu with its animator and audio, blank menu pages, and the back-links of the main and play pages.</summary>
    protected static GameMenu AddMenu(Stage stage, bool title)
    {
        var go = stage.Obj("Menu");
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        var menu = Stage.Add<GameMenu>(go);
        menu.preventClose = title;
        menu.mainMenu.AddComponent<MenuInfo>();
        menu.playMenu.AddComponent<MenuInfo>().previousMenu = menu.mainMenu;
        return menu;
    }

    /// <summary>Clears what these scenes leave: menu hands and a checkpoint, as quitting to the title does.</summary>
    public override void Dispose()
    {
        Hand.menuOpen = false;
        WaveHandler.ResetCheckpointWave();
        base.Dispose();
    }
}
