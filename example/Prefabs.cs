// The example's prefab assets, as Unity's project would hold them (no art: blank sprites, materials
// and renderers), and small builders for the scenes' objects.
using System.Collections.Generic;
using SensorToolkit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builders for scene objects: a named child at a local position, a component on a new child, a Text.
/// </summary>
public static class Make
{
    /// <summary>
    /// Creates the object, optionally parents it, and sets its localPosition; without a parent that
    /// local position is also its world position.
    /// </summary>
    public static GameObject GO(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the new object's local values rather than its world pose, so the
            // localPosition set next is measured from the parent.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Makes a named child with GO at the parent's origin and returns the one component added to
    /// it.
    /// </summary>
    public static T Add<T>(Transform parent, string name) where T : Component
    {
        return GO(name, parent).AddComponent<T>();
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        Text t = Add<Text>(parent, name);
        t.text = text;
        return t;
    }

    /// <summary>
    /// Hands back the same object, so a builder call can be wrapped in place, as the team
    /// indicator's texts are.
    /// </summary>
    public static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Only the size is set; the collider's center stays at the child's origin, so the position
    /// passed in is the box's center.
    /// </summary>
    public static BoxCollider Box(Transform parent, string name, Vector3 position, Vector3 size)
    {
        BoxCollider box = GO(name, parent, position.x, position.y, position.z).AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }
}

/// <summary>
/// The prefabs, registered by name: "Player", "Character0".., the weapons by id (and "&lt;id&gt;_model"
/// for the menu's preview), "Bullet", "BulletHit".
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Each id is registered twice: once as the gun prefab and once with "_model" appended as an
    /// empty object.
    /// </summary>
    public static readonly string[] PrimaryIds = { "rifle_01", "rifle_02" };
    public static readonly string[] SecondaryIds = { "pistol_01", "pistol_02" };
    /// <summary>
    /// The index is the number in the "Character" prefab name, so "Character0" is built as
    /// "Soldier" and "Character1" as "Ranger".
    /// </summary>
    public static readonly string[] ModelNames = { "Soldier", "Ranger" };

    // Layer 2 (Ignore Raycast): the melee sensor, which bullets pass through.
    public const int IgnoreRaycast = 2;

    public static void RegisterAll()
    {
        EngineHost.Build(() =>
        {
            // Bullet is registered first because Weapon reads it back with
            // EngineHost.GetPrefab("Bullet"), which runs in the loops below.
            EngineHost.RegisterPrefab("Bullet", Bullet());
            EngineHost.RegisterPrefab("BulletHit", new GameObject("BulletHit", typeof(BulletHitEffect)));
            for (int i = 0; i < ModelNames.Length; i++)
            {
                EngineHost.RegisterPrefab("Character" + i, Character(i));
            }
            foreach (string id in PrimaryIds)
            {
                EngineHost.RegisterPrefab(id, Weapon(id, true));
                EngineHost.RegisterPrefab(id + "_model", new GameObject(id + "_model"));
            }
            foreach (string id in SecondaryIds)
            {
                EngineHost.RegisterPrefab(id, Weapon(id, false));
                EngineHost.RegisterPrefab(id + "_model", new GameObject(id + "_model"));
            }
            EngineHost.RegisterPrefab("Player", Player());
        });
    }

    /// <summary>
    /// The networked player: the character model is put under "Model" by PlayerController.
    /// </summary>
    public static GameObject Player()
    {
        GameObject root = new GameObject("Player");
        PhotonView view = root.AddComponent<PhotonView>();
        PlayerController controller = root.AddComponent<PlayerController>();
        NetworkPlayer net = root.AddComponent<NetworkPlayer>();
        root.AddComponent<PlayerInventory>();
        root.AddComponent<DamageReceiver>();
        controller.hitboxController = root.AddComponent<HitboxController>();
        // Only NetworkPlayer is listed for the PhotonView to observe.
        view.ObservedComponents = new List<Component> { net };

        controller.abilityHolder = Make.GO("Abilities", root.transform).transform;
        Make.Add<LocomotiveAbility>(controller.abilityHolder, "Locomotive");
        CombatAbility combat = Make.Add<CombatAbility>(controller.abilityHolder, "Combat");
        combat.LAttack = new List<CombatMotionAnimationData> { Attack("Left Attack 1"), Attack("Left Attack 2") };
        combat.RAttack = new List<CombatMotionAnimationData> { Attack("Right Attack 1"), Attack("Right Attack 2") };
        combat.boxOffset = new Vector3(0f, 1f, 0.5f);
        combat.boxScale = new Vector3(0.4f, 0.8f, 0.4f);
        combat.cameraOffset = new Vector3(0.5f, 0.2f, -2.5f);
        // Clears only bit 2: 1 << 2 is 4, and ~4 keeps every other layer, so the melee sensor's
        // own layer is left out of the mask.
        combat.enemyMask = ~(1 << IgnoreRaycast);
        // The sensor sits under the Combat object, 1 unit up and 0.8 ahead, in front of the body.
        GameObject sensor = Make.GO("MeleeSensor", combat.transform, 0f, 1f, 0.8f);
        sensor.layer = IgnoreRaycast;
        BoxCollider sensorBox = sensor.AddComponent<BoxCollider>();
        // A trigger reports overlaps without blocking movement, so the sensor can pass through the
        // bodies it detects.
        sensorBox.isTrigger = true;
        sensorBox.size = new Vector3(1.2f, 1.6f, 1.2f);
        combat.triggerSensor = sensor.AddComponent<TriggerSensor>();
        Make.Add<DeathAbility>(controller.abilityHolder, "Death").deathCam = new Vector3(0f, 1.5f, -4f);

        // The same empty "Model" transform is both the holder for the character model and the
        // camera target.
        controller.transformHolder = Make.GO("Model", root.transform).transform;
        controller.cameraTarget = controller.transformHolder;
        controller.allAbilites = new List<Ability>();
        // Fire1 is the only input mapping, and it routes to the Combat ability with no method
        // names.
        controller.inputEvents = new List<PlayerController.InputEvent>
        {
            new PlayerController.InputEvent { buttonName = "Fire1", ability = PlayerController.AbilityType.Combat, methodCall = new List<string>() }
        };

        TeamIndicator indicator = Make.Add<TeamIndicator>(root.transform, "TeamIndicator");
        // Both labels start inactive, so the indicator shows nothing until one of them is switched
        // on.
        indicator.teammateGO = Make.Inactive(Make.Text(indicator.transform, "Teammate", "ally").gameObject);
        indicator.enemyGO = Make.Inactive(Make.Text(indicator.transform, "Enemy", "enemy").gameObject);
        controller._teamIndicator = indicator;
        return root;
    }

    /// <summary>
    /// A character model: hitboxes, the hand and holsters the guns go on, the camera target.
    /// </summary>
    public static GameObject Character(int model)
    {
        // Model must be 0 or 1, the indexes of ModelNames; any other value throws before anything
        // is built.
        GameObject root = new GameObject(ModelNames[model]);
        CharacterInfo info = root.AddComponent<CharacterInfo>();
        root.AddComponent<CharacterController>();
        root.AddComponent<MotionController>().ikSyncSpeed = 2f;
        root.AddComponent<Animator>();
        info.cameraTransform = Make.GO("CameraTarget", root.transform, 0f, 1.6f, 0f).transform;
        info.bodyRenderer = Make.Add<SkinnedMeshRenderer>(root.transform, "Body");
        info.beardRenderer = Make.Add<SkinnedMeshRenderer>(root.transform, "Beard");
        Transform spine = Make.GO("Spine", root.transform, 0f, 1.1f, 0f).transform;
        // The hand and primary holster hang under Spine so they follow it, while the secondary
        // holster is on the root at hip height.
        Make.GO("WeaponHand", spine, 0.25f, 0.25f, 0.4f);
        Make.GO("PrimaryHolster", spine, 0f, 0.1f, -0.2f);
        Make.GO("SecondaryHolster", root.transform, 0.25f, 0.9f, 0f);
        // The boxes stack by height: legs cover 0 to 0.8, body 0.8 to 1.5, and head 1.55 to 1.85.
        Hitbox(root.transform, "HeadHitbox", new Vector3(0f, 1.7f, 0f), new Vector3(0.3f, 0.3f, 0.3f));
        Hitbox(root.transform, "BodyHitbox", new Vector3(0f, 1.15f, 0f), new Vector3(0.5f, 0.7f, 0.3f));
        Hitbox(root.transform, "LegsHitbox", new Vector3(0f, 0.4f, 0f), new Vector3(0.4f, 0.8f, 0.3f));
        return root;
    }

    /// <summary>
    /// A gun: primaries are rifles held with both hands, secondaries pistols.
    /// </summary>
    public static GameObject Weapon(string id, bool primary)
    {
        GameObject root = new GameObject(id);
        WeaponObject weapon = root.AddComponent<WeaponObject>();
        // The single flag picks all three settings: primary gives a Rifle using IK, secondary
        // gives a Pistol without it.
        weapon.weaponType = primary ? WeaponType.Primary : WeaponType.Secondary;
        weapon.fireType = primary ? WeaponObject.FireType.Rifle : WeaponObject.FireType.Pistol;
        weapon.usesIK = primary;
        // The left-hand IK point is made for both kinds of gun, 0.3 ahead of the grip.
        weapon.ikPosition = Make.GO("LeftHandIK", root.transform, 0f, 0f, 0.3f).transform;
        SingleShot gun = root.AddComponent<SingleShot>();
        root.AddComponent<AudioSource>();
        gun.isPrimary = primary;
        gun.gunData = new gunData();
        gun.shakeForce = new Vector3(0.02f, 0.02f, 0f);
        gun.fireSound = new AudioClip();
        // The muzzle is placed at the barrel's end: 0.7 ahead for rifles and 0.25 for pistols.
        gun.MuzzleGo = Make.GO("Muzzle", root.transform, 0f, 0.05f, primary ? 0.7f : 0.25f);
        gun.muzzleFlash = Make.Add<SpriteRenderer>(gun.MuzzleGo.transform, "Flash");
        gun.sideMuzzle = Make.Add<SpriteRenderer>(gun.MuzzleGo.transform, "Side");
        gun.topMuzzle = Make.Add<SpriteRenderer>(gun.MuzzleGo.transform, "Top");
        gun.randomMuzzleSprite = new[] { new Sprite(), new Sprite() };
        gun.randomMuzzleSideSprite = new[] { new Sprite(), new Sprite() };
        gun.bullet = EngineHost.GetPrefab("Bullet");
        return root;
    }

    public static GameObject Bullet()
    {
        // The bullet is built from three component types in one constructor call, with no
        // children.
        return new GameObject("Bullet", typeof(GunBullet), typeof(Rigidbody), typeof(TrailRenderer));
    }

    static CombatMotionAnimationData Attack(string state)
    {
        // All four attacks share the same 0.4 attackTime; only the animator state name differs.
        return new CombatMotionAnimationData { stateName = state, attackTime = 0.4f };
    }

    static void Hitbox(Transform model, string name, Vector3 position, Vector3 size)
    {
        // Each hitbox gets both the "Hitbox" tag and a Hitbox component; HitboxController finds
        // them later through GetComponentsInChildren<Hitbox>.
        BoxCollider box = Make.Box(model, name, position, size);
        box.gameObject.tag = "Hitbox";
        box.gameObject.AddComponent<Hitbox>();
    }
}
