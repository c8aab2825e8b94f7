/*
 * Wires small scene components into one chain: player entry, remote toggle, animator parameter,
 * and animation event to spawn. It also checks the transform followers, that animator bool strings
 * accept only lowercase "true", and that the fog switches off.
 */
using UnityEngine;
using Xunit;

public class SceneGlueTests : GameTest
{
    [Fact]
    public void PlayerEntryTogglesAnAnimatorAndAnAnimationEventSpawns()
    {
        var gate = new GameObject("Gate", typeof(Animator));
        var animator = gate.AddComponent<SetAnimatorParams>();
        var togglable = gate.AddComponent<RemoteTogglable>();
        togglable.toggleId = 3;
        // SetAnimatorParams takes one "Name|value" string rather than separate arguments.
        togglable.toggledEvents.AddListener(() => animator.SetBool("Open|true"));
        var spawner = gate.AddComponent<AnimatorInstantiator>();
        spawner.objectToCreate = new GameObject("Debris").transform;
        spawner.isParented = true;
        var relay = gate.AddComponent<AnimationEventToUnityEvent>();
        // The relay stands in for an animation event: invoking its events calls SpawnObject.
        relay.events.AddListener(spawner.SpawnObject);

        var zone = new GameObject("Zone").AddComponent<PlayerEntryEvent>();
        var toggle = zone.gameObject.AddComponent<RemoteToggle>();
        toggle.toggleId = 3;
        // Entering the zone fires a RemoteToggle with id 3, which reaches the RemoteTogglable with
        // the same id and opens the gate.
        zone.onPlayerEnter.AddListener(toggle.TriggerToggle);
        var trigger = new GameObject("Trigger", typeof(BoxCollider)).AddComponent<PlayerEntryTrigger>();
        // The trigger is a child of the zone, so its entry reaches the zone's PlayerEntryEvent.
        trigger.transform.SetParent(zone.transform);

        var player = new GameObject("Player", typeof(SphereCollider));
        // The player object carries the Player tag along with its collider.
        player.tag = "Player";
        player.transform.position = new Vector3(0f, 1f, 10f);
        var shadow = new GameObject("Shadow").AddComponent<FollowATransform>();
        shadow.followedObject = player.transform;
        var marker = new GameObject("Marker").AddComponent<FollowAtHeight>();
        (marker.followObject, marker.followHeight) = (player.transform, 30f);
        // Half a second lets both followers move to the player before their positions are checked.
        Run(0.5f);

        trigger.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        // InvokeEvents is sent by hand in place of an animation event on the gate.
        gate.SendMessage("InvokeEvents");
        Assert.True(gate.GetComponent<Animator>().GetBool("Open"));
        // With isParented set, the spawned Debris becomes the gate's first child.
        Assert.Equal(-20f, gate.transform.GetChild(0).position.y);
        Assert.True(Vector3.Distance(player.transform.position, shadow.transform.position) < 0.01f);
        // FollowAtHeight keeps the player's x and z but fixes y at 30.
        Assert.Equal(new Vector3(0f, 30f, 10f), marker.transform.position);
    }

    [Theory]
    [InlineData("Open|true", true)]
    [InlineData("Open|True", false)]
    public void AnimatorBoolsReadLowercaseTrue(string ops, bool open)
    {
        var animator = new GameObject("Gate", typeof(Animator)).AddComponent<SetAnimatorParams>();
        // The bool starts at the opposite of the expected value, so a call that changes nothing
        // fails the assert.
        animator.GetComponent<Animator>().SetBool("Open", !open);
        animator.SetBool(ops);
        Assert.Equal(open, animator.GetComponent<Animator>().GetBool("Open"));
    }

    [Fact]
    public void FogOffTurnsTheFogOff()
    {
        // FogBlue is called first so fog is on, and FogOff then has something to turn off.
        var fog = new GameObject("Fog").AddComponent<FogSettings>();
        fog.FogBlue();
        Assert.True(RenderSettings.fog);
        fog.FogOff();
        Assert.False(RenderSettings.fog);
    }
}
