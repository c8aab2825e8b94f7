/*
 * Drives RoadsideRepeatedPlacement on a built stage with a cone prefab that has two variant
 * children. The tests check spacing, side offset, the four-object cap, variant cycling through the
 * onPlaced event, and that placement waits until the earliest wave is reached.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoadsidePlacementTests : GameTest
{
    static RoadsideRepeatedPlacement Placer(Stage stage)
    {
        // Each cone has variant children A and B. Hooking EnableNextSequence to onPlaced switches
        // the variant on each placement, which is why B is expected on every cone except the
        // nearest.
        var prefab = stage.Prefab("Cone", typeof(OnRoadsidePlacement), typeof(VariableRoadsideObjectEnabler));
        var variants = prefab.GetComponent<VariableRoadsideObjectEnabler>();
        variants.variableObjects = new[] { stage.Obj("A", prefab), stage.Obj("B", prefab) };
        prefab.GetComponent<OnRoadsidePlacement>().onPlaced.AddListener(variants.EnableNextSequence);
        var placer = Stage.Add<RoadsideRepeatedPlacement>(stage.Obj("Cones"));
        placer.prefabs = new[] { prefab };
        placer.spacing = 20f;
        placer.maxObjects = 4;
        placer.spawnAheadDistance = 60f;
        // A 10-unit sideways offset, checked later as the distance from each cone to its closest
        // path point.
        placer.relativePlacementPosition = new Vector3(10f, 0f, 0f);
        return placer;
    }

    [Fact]
    public void PropsArePlacedAtSpacingAheadAndTheOldestRecycled()
    {
        var stage = Stage.Build();
        var placer = Placer(stage);
        stage.Activate();
        Run(2f);

        var path = stage.Road.path;
        var cones = placer.transform.Cast<Transform>().OrderBy(c => path.GetClosestDistanceAlongPath(c.position)).ToArray();
        // Cones are sorted by path distance, so at[3] is the furthest ahead, within 40 to 60 of
        // the player.
        var at = cones.Select(c => path.GetClosestDistanceAlongPath(c.position)).ToArray();
        Assert.Equal(4, cones.Length);
        Assert.InRange(at[3], Player.DistanceOnPath + 40f, Player.DistanceOnPath + 60f);
        for (int i = 0; i < 4; i++)
        {
            // Working back from the furthest cone in steps of 20: at[0] is expected at at[3] minus
            // 60, at[1] at at[3] minus 40, and so on.
            Assert.Equal(at[3] - 20f * (3 - i), at[i], 1);
            Assert.Equal(10f, Vector3.Distance(path.GetClosestPointOnPath(cones[i].position), cones[i].position), 1);
            Assert.Equal(i > 0, cones[i].Find("B").gameObject.activeSelf);
        }
    }

    [Fact]
    public void PlacerWaitsForItsEarliestWaveThenPlacesAheadOfThePlayer()
    {
        var stage = Stage.Build();
        var placer = Placer(stage);
        placer.earliestWave = 2;
        stage.Activate();
        Run(1f);
        // With earliestWave 2, nothing is placed during the first second.
        Assert.Equal(0, placer.transform.childCount);

        // The WaveA and LullAEnd markers advance the wave count far enough for placement to begin.
        stage.Music.OnTimelineMarker("WaveA");
        stage.Music.OnTimelineMarker("LullAEnd");
        float resumedAt = Player.DistanceOnPath;
        Run(0.5f);
        Assert.Equal(4, placer.transform.childCount);
        // Every cone must sit at or past the player's distance when the markers fired, allowing
        // 0.1 of slack.
        Assert.All(placer.transform.Cast<Transform>(), c => Assert.True(stage.Road.path.GetClosestDistanceAlongPath(c.position) >= resumedAt - 0.1f));
    }
}
