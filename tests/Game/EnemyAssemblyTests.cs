/*
 * Spawns a bike variant through the wave handler and checks what its configuration switches on.
 * The checks cover the part children it activates, which movement script runs, where the bike is
 * placed, and the points it awards. After the bike is destroyed, a reconfigure and a second award
 * call are expected to leave the score unchanged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyAssemblyTests : GameTest
{
    [Fact]
    public void SpawnedVariantGetsItsPartsPatternAndPointValue()
    {
        // Starts the score from zero so the 300 check below counts only this bike.
        ScoreEvaluator.ClearCurrentScore();
        var stage = Stage.Build();
        var prefab = EnemyScene.Bike(stage);
        var armed = EnemyScene.Config<BikeConfiguration>(prefab, "armed", 300);
        armed.body = 2;
        armed.front = 1;
        armed.weapons = BikeWeapons.TwinGuns | BikeWeapons.Missile;
        armed.shellArmor = true;
        EnemyScene.Config<BikeConfiguration>(prefab, "plain", 50);
        stage.Activate();
        Run(0.1f);

        var bike = EnemyScene.Spawn(stage, prefab, "armed", 100f, new Vector3(4f, 0f, 0f), "armed");
        var parts = bike.GetComponent<BikePartManager>();
        // One digit per child of the slot, in child order, "1" when active; with body = 2 the
        // children "1" and "2" read "01".
        string Active(Transform slot) => string.Concat(slot.Cast<Transform>().Select(c => c.gameObject.activeSelf ? "1" : "0"));
        Assert.Equal("01", Active(parts.bodies));
        Assert.Equal("10", Active(parts.fronts));
        Assert.Equal("00", Active(parts.rears));
        // TwinGuns | Missile over the children TwinGun, Roller, Missile gives "101".
        Assert.Equal("101", Active(parts.weaponContainer));
        // shellArmor lights only armor_shell_rear, the second child.
        Assert.Equal("01", Active(parts.armors));
        Assert.False(parts.weakPoint.activeSelf);
        var body = bike.transform.Find("Body");
        Assert.True(body.GetComponent<ArmedBikeMovement>().enabled);
        Assert.False(body.GetComponent<BasicBikeMovement>().enabled);
        Run(0.1f);
        // The spawn offset's x of 4 is expected on the body after a frame, to one decimal place.
        Assert.Equal(4f, body.localPosition.x, 1);

        body.GetComponent<EnemyBehavior>().TookDamage(100f);
        Assert.Equal(300, ScoreEvaluator.EnemyScore);

        parts.ConfigureByName("plain", false);
        Assert.Equal("00", Active(parts.bodies));
        Assert.Equal("000", Active(parts.weaponContainer));
        Assert.True(parts.weakPoint.activeSelf);
        parts.AwardPoints(body);
        Assert.Equal(300, ScoreEvaluator.EnemyScore);
    }
}
