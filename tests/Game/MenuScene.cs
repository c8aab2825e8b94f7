using UnityEngine;

/// <summary>
/// What the scenes of the menu and profile jobs hold beyond the host's stage.
/// </summary>
public abstract class MenuScene : GameTest
{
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
}
