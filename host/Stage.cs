using System;
using System.Linq;
using System.Reflection;
using PathCreation;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the plainest stage a scene would hold, from the game's own components: a road path, the player
/// rig, a wave handler with one basic enemy, the score evaluator and the HUD meters. Scenes and art are not written:
/// every engine reference a scene would fill (renderers, animators, audio, particles, plain objects, assets) gets a
/// blank placeholder. The stage is built inactive, like a scene being loaded, and Activate wakes it.
/// </summary>
public class Stage
{
    public readonly GameObject Root;
    public PathCreator Road;
    public Player Player;
    public HandOVR RightHand, LeftHand;
    public Handlegun RightGun, LeftGun;
    public WaveHandler Waves;
    public ScoreEvaluator Score;
    public FMODMusicManager Music;

    public Stage()
    {
        Root = new GameObject("Stage");
        Root.SetActive(false);
    }

    /// <summary>
    /// The whole stage: road, player, music, score and a wave handler with a basic enemy.
    /// </summary>
    public static Stage Build()
    {
        var stage = new Stage();
        stage.AddRoad(6000f);
        stage.AddPlayer();
        stage.Music = Add<FMODMusicManager>(stage.Obj("Music"));
        stage.Score = Add<ScoreEvaluator>(stage.Obj("Score"));
        stage.Score.comboMeter = stage.Meter("ComboMeter", stage.Score.gameObject);
        stage.AddWaves();
        stage.AddRadar();
        stage.AddStreetlamps();
        return stage;
    }

    public void Activate() => Root.SetActive(true);

    public GameObject Obj(string name, GameObject parent = null, string tag = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent((parent ?? Root).transform, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        var c = go.AddComponent<T>();
        Fill(c);
        return c;
    }

    /// <summary>
    /// A road along +z with gentle bends, made by the game's GenerateRoadFromWaypoints from waypoint children,
    /// as a designer does in the editor.
    /// </summary>
    public void AddRoad(float length)
    {
        // The road is baked like editor data, so it is made active: the generator reads the waypoints' children.
        var road = new GameObject("Road");
        Road = road.AddComponent<PathCreator>();
        var generator = road.AddComponent<GenerateRoadFromWaypoints>();
        generator.waypointContainer = Obj("Waypoints", road).transform;
        for (int i = 1; i * 250f <= length; i++)
        {
            Obj("Waypoint" + i, generator.waypointContainer.gameObject).transform.localPosition = new Vector3(i % 2 == 0 ? 0f : 15f, 0f, i * 250f);
        }
        generator.GenerateRoad();
    }

    /// <summary>
    /// The player rig that Player and its parts look up: follower, mover, bike, head, hands with their menu
    /// pointers, handlebar guns, grenade dispenser, main gun, collision, slow motion and the health and rush meters.
    /// </summary>
    public void AddPlayer()
    {
        var rig = Obj("Player", tag: "Player");
        var followerObject = Obj("Follower", rig);
        var follower = Add<PlayerFollower>(followerObject);
        follower.isMaster = true;
        followerObject.AddComponent<AudioSource>();
        Add<BikeAnimationController>(followerObject);

        var moverObject = Obj("Mover", followerObject, "Player");
        var mover = Add<PlayerMovement>(moverObject);
        var bike = Obj("Bike", moverObject);
        var cameraRig = Obj("CameraRig", moverObject);
        var head = Obj("Head", Obj("HeadParent", cameraRig), "MainCamera");
        head.AddComponent<Camera>();
        moverObject.AddComponent<CapsuleCollider>();
        var trackingSpace = Obj("TrackingSpace", cameraRig);

        // The display wakes before the gun, which shows its first mode on it in Awake.
        var display = Obj("PowerupDisplay", bike);
        foreach (var icon in new[] { "Wave", "MGun", "Beam", "Twin", "Burst" }) Obj(icon, display);
        display.AddComponent<AudioSource>();
        var mainGun = Add<MainGun>(Obj("MainGun", bike));
        mainGun.gameObject.AddComponent<AudioSource>();
        mainGun.twinGun.AddComponent<AudioSource>();
        mainGun.powerupDisplay = Add<MainGunPowerupDisplay>(display);
        var shell = Prefab("Shell", typeof(Rigidbody), typeof(SphereCollider), typeof(Projectile));
        shell.GetComponent<Projectile>().playerFired = true;
        shell.GetComponent<Projectile>().damage = 10f;
        mainGun.projectile = shell.transform;

        var health = Meter("HealthMeter", rig);
        var slomo = Add<Slomo>(rig);
        slomo.energyMeter = Meter("RushMeter", rig);

        Player = Add<Player>(rig);
        Player.pathCreator = Road;
        Player.follower = follower;
        Player.mover = mover;
        Player.bike = bike;
        Player.cameraRig = cameraRig;
        Player.head = head;
        Player.bikeAnim = bike.AddComponent<Animator>();
        Player.vignette.AddComponent<MeshRenderer>();
        Player.mainGun = mainGun;
        Player.healthMeter = health;
        Player.playerCollision = Add<PlayerCollision>(moverObject);
        Player.voiceAudioController = Add<VoiceAudioController>(Obj("Voice", rig));
        Player.voiceAudioController.gameObject.AddComponent<AudioSource>();

        RightGun = Sidearm("SidearmRight", rig, true);
        LeftGun = Sidearm("SidearmLeft", rig, false);
        Player.sidearmRight = RightGun.gameObject;
        Player.sidearmLeft = LeftGun.gameObject;
        // As the scene binds it, a trigger pulled while a hand grips its handlebar fires the main gun.
        RightGun.onTriggerDownAttached.AddListener(mainGun.FireMainGun);
        LeftGun.onTriggerDownAttached.AddListener(mainGun.FireMainGun);
        var grenades = GrenadeDispenser(bike);
        RightHand = Hand("RightHand", trackingSpace, true, RightGun, grenades);
        LeftHand = Hand("LeftHand", trackingSpace, false, LeftGun, grenades);
        // Each hand's menu pointer hands the menu over to the other's.
        (RightHand.menuPointer.other, LeftHand.menuPointer.other) = (LeftHand.menuPointer, RightHand.menuPointer);
    }

    /// <summary>
    /// The bike's grenade dispenser, which either hand reaches for, and the grenade it hands out.
    /// </summary>
    GrenadeDispenser GrenadeDispenser(GameObject bike)
    {
        var explosion = Prefab("Explosion", typeof(Rigidbody), typeof(BursterExplosion));
        var grenade = Prefab("Grenade", typeof(Animator), typeof(AudioSource), typeof(Grenade));
        grenade.GetComponent<Grenade>().explosionPrefab = explosion.transform;
        var holder = Obj("GrenadeDispenser", bike);
        holder.AddComponent<Animator>();
        var dispenser = Add<GrenadeDispenser>(holder);
        dispenser.grenadePrefab = grenade.transform;
        return dispenser;
    }

    Handlegun Sidearm(string name, GameObject rig, bool right)
    {
        var holsterObject = Obj(name + "Holster", rig, "Holster");
        var holster = Add<Holster>(holsterObject);
        var gunObject = Obj(name, holsterObject);
        gunObject.AddComponent<AudioSource>();
        gunObject.AddComponent<Animator>();
        Add<SidearmAudio>(gunObject);
        Add<HitscanLineRenderer>(gunObject);
        var gun = Add<Handlegun>(gunObject);
        gun.isRight = right;
        var sidearm = Add<Sidearm>(gunObject);
        sidearm.ejectorObject.AddComponent<ParticleSystem>();
        foreach (var flash in new[] { sidearm.muzzleFlash, sidearm.muzzleFlashSpread, sidearm.muzzleFlashFlak, sidearm.muzzleFlashCharge, sidearm.muzzleFlashLaser })
        {
            flash.AddComponent<Animator>();
        }
        // The laser is off until fired; its splash carries a collider.
        sidearm.laserBeam = Add<Beam>(Obj("Laser", gunObject)).gameObject;
        sidearm.laserBeam.GetComponent<Beam>().splash.gameObject.AddComponent<SphereCollider>();
        sidearm.laserBeam.SetActive(false);
        gun.defaultHolster = holster;
        gun.proximityInteract = false;
        holster.heldWeapon = gunObject;
        // As the scene binds them: the trigger held on a drawn gun fires it, released ends the shot, and
        // holstering reloads.
        gun.onTriggerDownHeld.AddListener(sidearm.Fire);
        gun.onTriggerReleased.AddListener(sidearm.ReleaseTrigger);
        holster.onHolstered.AddListener(sidearm.Reload);
        return gun;
    }

    HandOVR Hand(string name, GameObject trackingSpace, bool right, Handlegun gun, GrenadeDispenser grenades)
    {
        var handObject = Obj(name, trackingSpace, "Hand");
        handObject.AddComponent<SphereCollider>();
        handObject.AddComponent<BoxCollider>();
        handObject.AddComponent<Rigidbody>();
        var hand = Add<HandOVR>(handObject);
        hand.isRightHand = right;
        hand.defaultGun = gun;
        hand.grenadeDispenser = grenades;
        var tracking = Add<HandToControllerTracking>(handObject);
        // The menu pointer sits on the hand model, whose animator holds the menu pose.
        hand.menuPointer = Add<MenuPointer>(hand.handAnimator.gameObject);
        hand.menuPointer.pointer.AddComponent<LineRenderer>();
        hand.menuPointer.tracker = tracking;
        return hand;
    }

    public MeterUI Meter(string name, GameObject parent)
    {
        var meter = Add<MeterUI>(Obj(name, parent));
        meter.meter = meter.gameObject.AddComponent<Image>();
        return meter;
    }

    /// <summary>
    /// A prefab: an object kept under an inactive holder, so it is never woken itself, only its copies.
    /// </summary>
    public GameObject Prefab(string name, params Type[] components)
    {
        var holder = Root.transform.Find("Prefabs")?.gameObject ?? Obj("Prefabs");
        holder.SetActive(false);
        var prefab = Obj(name, holder);
        foreach (var type in components) Fill(prefab.AddComponent(type));
        return prefab;
    }

    /// <summary>
    /// The dashboard radar, which puts an icon on each enemy the waves spawn.
    /// </summary>
    public void AddRadar()
    {
        var radar = Obj("Radar", Player.bike).AddComponent<ProximityUI>();
        var icons = Prefab("Icons").transform;
        foreach (var field in typeof(ProximityUI).GetFields().Where(f => f.Name.EndsWith("Icon")))
        {
            field.SetValue(radar, Icon(field.Name, icons));
        }
        Fill(radar);
        radar.rangeFinders = new[] { new RangeFinder { range = 100f }, new RangeFinder { range = 300f } };
        foreach (var finder in radar.rangeFinders) finder.background = Obj("RangeBackground", radar.gameObject);
    }

    /// <summary>A radar icon prefab: a UI image that tracks one vehicle.</summary>
    static Transform Icon(string name, Transform holder)
    {
        var icon = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(TrackedVehicle));
        icon.transform.SetParent(holder, false);
        return icon.transform;
    }

    /// <summary>
    /// Streetlamps placed along the road ahead of the player, as the scene's roadside dressing does.
    /// </summary>
    public void AddStreetlamps()
    {
        var placer = Add<RoadsideRepeatedPlacement>(Obj("Streetlamps"));
        placer.prefabs = new[] { Prefab("Streetlamp") };
        placer.spacing = 50f;
        placer.maxObjects = 20;
        placer.spawnAheadDistance = 500f;
        placer.relativePlacementPosition = new Vector3(16f, 0f, 0f);
    }

    /// <summary>
    /// A wave handler with three waves whose groups spawn the basic enemy.
    /// </summary>
    public void AddWaves()
    {
        var wavesObject = Obj("Waves");
        var entry = Add<WaveEnemy>(wavesObject);
        entry.variant = "basic";
        entry.spawnDistanceMin = 60f;
        entry.spawnDistanceMax = 90f;
        entry.spawnOffset = new Vector3(6f, 8f, 0f);
        entry.flippableOffset = true;
        entry.waveWeights = new[] { 1, 1, 1 };
        entry.prefab = Drone().transform;
        Waves = Add<WaveHandler>(wavesObject);
        Waves.pathCreator = Road;
        Waves.waves = new[] { Wave(3), Wave(4), Wave(5) };
    }

    static EnemyWave Wave(float strength)
    {
        var group = new EnemyGroup { totalStrength = strength, betweenSpawns = 1.5f, initialDelay = 2f };
        return new EnemyWave { groups = new[] { group } };
    }

    /// <summary>
    /// The basic enemy: a drone made of the game's own components. Its follower rides the path, its part manager
    /// holds the "basic" configuration, and its body moves, takes hits and awards its points when destroyed.
    /// </summary>
    public GameObject Drone()
    {
        var drone = Prefab("AerialDrone", typeof(Follower), typeof(BasicPartManager), typeof(BasicEnemyConfiguration));
        var config = drone.GetComponent<BasicEnemyConfiguration>();
        config.configName = "basic";
        config.pointValue = 100;
        var body = Obj("Body", drone, "Enemy");
        Obj("Model", body);
        body.AddComponent<Rigidbody>().useGravity = false;
        body.AddComponent<SphereCollider>();
        Add<BasicDroneMovement>(body);
        var behavior = Add<BasicDroneBehavior>(body);
        var hitable = Add<Hitable>(body);
        hitable.onHit.AddListener(behavior.GotHit);
        UnityEventTools.AddObjectPersistentListener(behavior.onDestroyed, drone.GetComponent<BasicPartManager>().AwardPoints, body.transform);
        return drone;
    }

    /// <summary>
    /// Gives every engine reference a scene would fill, and that the code left empty, a blank placeholder:
    /// plain objects, engine components on a child object, and assets. References to the game's own scripts are
    /// left to the builder.
    /// </summary>
    public static void Fill(Component component)
    {
        for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || field.GetValue(component) != null)
                {
                    continue;
                }
                var t = field.FieldType;
                if (t.Namespace?.StartsWith("UnityEngine") != true || t.IsAbstract || !typeof(UnityEngine.Object).IsAssignableFrom(t))
                {
                    continue;
                }
                object value;
                if (t == typeof(GameObject))
                {
                    value = Child(component, field.Name);
                }
                else if (typeof(Component).IsAssignableFrom(t))
                {
                    var child = Child(component, field.Name);
                    value = t == typeof(Transform) ? child.transform : child.AddComponent(t);
                }
                else
                {
                    value = Activator.CreateInstance(t);
                }
                field.SetValue(component, value);
            }
        }
    }

    static GameObject Child(Component component, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(component.transform, false);
        return child;
    }
}
