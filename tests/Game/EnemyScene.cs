using UnityEditor.Events;
using UnityEngine;

/// <summary>
/// Enemy prefabs built from the game's own components, as their scenes hold them: a path follower root with its part
/// manager and configurations, and a body that moves, takes hits and awards the points when destroyed.
/// </summary>
public static class EnemyScene
{
    /// <summary>The root of a new prefab with a body child holding the given movement and behaviour.</summary>
    public static GameObject Enemy(Stage stage, string name, System.Type partManager, System.Type behavior, params System.Type[] bodyScripts)
    {
        var root = stage.Prefab(name, typeof(Follower), partManager);
        var bodyObject = stage.Obj("Body", root, "Enemy");
        bodyObject.AddComponent<Rigidbody>().useGravity = false;
        foreach (var type in bodyScripts) Stage.Fill(bodyObject.AddComponent(type));
        var enemy = (EnemyBehavior)bodyObject.AddComponent(behavior);
        Stage.Fill(enemy);
        UnityEventTools.AddObjectPersistentListener(enemy.onDestroyed, root.GetComponent<EnemyPartManager>().AwardPoints, bodyObject.transform);
        return root;
    }

    public static T Config<T>(GameObject prefab, string name, int points) where T : EnemyConfiguration
    {
        var config = prefab.AddComponent<T>();
        config.configName = name;
        config.pointValue = points;
        return config;
    }

    /// <summary>Spawns a variant through the wave handler, as a wave's group does, the given distance ahead of the rider.</summary>
    public static GameObject Spawn(Stage stage, GameObject prefab, string variant, float ahead, Vector3 offset, string pattern = null)
    {
        var entry = Stage.Add<WaveEnemy>(stage.Obj("Entry"));
        entry.variant = variant;
        entry.pattern = pattern;
        entry.prefab = prefab.transform;
        return WaveHandler.SpawnAndPlaceEnemy(entry, Player.DistanceOnPath + ahead, offset);
    }

    /// <summary>Adds children with the given names under a parent.</summary>
    public static void Parts(Stage stage, Transform parent, params string[] names)
    {
        foreach (var name in names) stage.Obj(name, parent.gameObject);
    }

    /// <summary>
    /// A bike: body, front, rear and top part slots, weapons, armour and a weak point on the root; basic and armed
    /// movement on the body, whose model child carries the bike's animator.
    /// </summary>
    public static GameObject Bike(Stage stage)
    {
        var bike = Enemy(stage, "Bike", typeof(BikePartManager), typeof(EnemyBehavior), typeof(BasicBikeMovement), typeof(ArmedBikeMovement));
        var parts = bike.GetComponent<BikePartManager>();
        foreach (var slot in new[] { parts.bodies, parts.fronts, parts.rears, parts.tops })
        {
            Parts(stage, slot, "1", "2");
            foreach (Transform part in slot) part.gameObject.AddComponent<Breakable>();
        }
        Parts(stage, parts.weaponContainer, "TwinGun", "Roller", "Missile");
        Parts(stage, parts.armors, "armor_front", "armor_shell_rear");
        foreach (Transform armor in parts.armors) armor.gameObject.AddComponent<Breakable>();
        var body = bike.transform.Find("Body");
        body.GetComponent<BasicBikeMovement>().patternName = "basic";
        body.GetComponent<ArmedBikeMovement>().patternName = "armed";
        var model = stage.Obj("Model", body.gameObject);
        model.AddComponent<Animator>();
        parts.animationController = Stage.Add<EnemyBikeAnimationController>(model);
        return bike;
    }
}
