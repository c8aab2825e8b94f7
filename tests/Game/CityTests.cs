/*
 * Checks BuildingPlacer and BuildingPool. Placed buildings take the placer's position, a
 * right-angle turn off its rotation and a uniform scale from the pool's settings. Each type is
 * pooled up to its cap, and a hidden building is the first one reused. City() builds a pool that
 * can only pick one prefab per type, with the size chances zeroed, and stores it in the pool field
 * so a test can hide buildings through it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CityTests : GameTest
{
    BuildingPool pool;

    BuildingPlacer Placer(Stage stage, BuildingPlacerType type, Vector3 at)
    {
        var placer = Stage.Add<BuildingPlacer>(stage.Obj("Spot"));
        placer.placementType = type;
        placer.transform.position = at;
        // The 30° yaw makes the rotation check meaningful: a building must differ from its placer
        // by a multiple of 90°, not simply copy the placer's rotation.
        placer.transform.eulerAngles = new Vector3(0f, 30f, 0f);
        return placer;
    }

    PrefabPicks Picks(Stage stage, string name)
    {
        var prefab = stage.Prefab(name, typeof(BoxCollider), typeof(Building));
        // With a single choice, every pick of a given type yields the same prefab.
        return new PrefabPicks { availableChoices = new List<PrefabPick> { new PrefabPick { prefab = prefab.transform } } };
    }

    Stage City()
    {
        var stage = Stage.Build();
        pool = Stage.Add<BuildingPool>(stage.Obj("City", tag: "CityContainer"));
        pool.smallChance = pool.medChance = pool.largeChance = 0f;
        pool.simpleScale = new BuildingScale(2f, 3f);
        // With a cap of 2 simple buildings and 1 mega building, the third simple placement and the
        // second mega placement have to reuse pooled buildings.
        pool.simpleBuildingCap = 2;
        pool.megaBuildingCap = 1;
        pool.simpleBuildingOptions = Picks(stage, "Tower");
        pool.megaBuildingOptions = Picks(stage, "Mega");
        return stage;
    }

    [Fact]
    public void PlacedBuildingsAreScaledAndPooledByType()
    {
        var stage = City();
        var simple = Placer(stage, BuildingPlacerType.Random, new Vector3(60f, 0f, 300f));
        var mega = Placer(stage, BuildingPlacerType.Mega, new Vector3(-80f, 0f, 400f));
        stage.Activate();
        Run(0.1f);

        var first = simple.PlaceBuilding();
        var second = simple.PlaceBuilding();
        var big = mega.PlaceBuilding();
        Assert.NotSame(first, second);
        // Once the simple cap is full, the next placement returns the first building rather than
        // the second.
        Assert.Same(first, simple.PlaceBuilding());
        Assert.Same(big, mega.PlaceBuilding());
        Assert.NotSame(first, big);
        foreach (var (building, placer) in new[] { (first, simple), (second, simple), (big, mega) })
        {
            Assert.Same(placer, building.PlacedBy);
            Assert.Equal(placer.transform.position, building.transform.position);
            float quarters = Quaternion.Angle(placer.transform.rotation, building.transform.rotation) / 90f;
            Assert.Equal(System.MathF.Round(quarters), quarters, 3);
            float scale = building.transform.localScale.x;
            Assert.Equal(Vector3.one * scale, building.transform.localScale);
            // Simple buildings are scaled between 2 and 3 by simpleScale, while the mega building
            // stays at exactly 1.
            Assert.InRange(scale, building == big ? 1f : 2f, building == big ? 1f : 3f);
        }
        Assert.Equal(BuildingType.Simple, first.type);
        Assert.Equal(BuildingType.Mega, big.type);
    }

    [Fact]
    public void AHiddenBuildingIsTheFirstReused()
    {
        var stage = City();
        var placer = Placer(stage, BuildingPlacerType.Random, new Vector3(60f, 0f, 300f));
        stage.Activate();
        placer.PlaceBuilding();
        var hidden = placer.PlaceBuilding();
        pool.HideBuilding(hidden);
        Assert.False(hidden.gameObject.activeSelf);
        // Without the hide, this placement would return the first building under the cap rule. The
        // hidden one is taken instead and shown again.
        Assert.Same(hidden, placer.PlaceBuilding());
        Assert.True(hidden.gameObject.activeSelf);
    }
}
