using UnityEngine;

/// <summary>
/// The stage for the weapon jobs, with the power-ups and controller input cleared, and the controls a test uses.
/// </summary>
public abstract class WeaponsScene : GameTest
{
    /// <summary>Builds the stage, lets the test add to the scene, then wakes it and runs its first frames.</summary>
    protected static Stage Build(System.Action<Stage> scene = null)
    {
        var stage = Stage.Build();
        stage.Player.ClearAllPowerUps();
        foreach (var hand in new[] { OVRInput.Controller.RTouch, OVRInput.Controller.LTouch })
        {
            Press(hand, 0f, 0f);
            foreach (var button in new[] { OVRInput.Button.One, OVRInput.Button.Two, OVRInput.Button.PrimaryThumbstick }) OVRInput.Set(button, hand, false);
        }
        scene?.Invoke(stage);
        stage.Activate();
        Run(0.1f);
        return stage;
    }

    /// <summary>Sets a controller's index trigger and grip.</summary>
    protected static void Press(OVRInput.Controller hand, float trigger, float grip = 0f)
    {
        OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, hand, trigger);
        OVRInput.Set(OVRInput.Axis1D.PrimaryHandTrigger, hand, grip);
    }

    /// <summary>Holds a controller button for the given seconds, then lets it go for a frame.</summary>
    protected static void Hold(OVRInput.Controller hand, OVRInput.Button button, float seconds = 1f / 60f)
    {
        OVRInput.Set(button, hand, true);
        Run(seconds);
        OVRInput.Set(button, hand, false);
        Run(1f / 60f);
    }

    /// <summary>Sends a collision with the collider's object, the way Unity's physics would.</summary>
    protected static void Collide(Component target, Collider with) =>
        target.SendMessage("OnCollisionEnter", new Collision { collider = with, contacts = new[] { new ContactPoint { point = with.transform.position } } });

    /// <summary>A shot from the stage's main-gun shell prefab; hostile unless told otherwise.</summary>
    protected static Projectile Shot(Stage stage, float damage, bool playerFired = false)
    {
        var shot = Object.Instantiate(stage.Player.mainGun.projectile).GetComponent<Projectile>();
        shot.damage = damage;
        shot.playerFired = playerFired;
        return shot;
    }
}
