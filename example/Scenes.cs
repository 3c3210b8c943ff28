/*
 * Builds each scene in code when the engine loads it. Register maps MainMenu and Rock1 to Rock7 to
 * builder methods, which create objects with Add, set the script references by hand, and call Fill
 * so every public engine-typed field still null gets a placeholder named after the field. Fill's
 * layout strings then move those placeholders under panel objects or set them active or inactive.
 * Prefab marks item templates as assets, which keeps them out of the frame loop and of
 * Engine.Active. RockScene first reads the rock's height from the saved progress, then shapes the
 * outline and places the cup from it.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Part = BodyCollision.BodyPart;

/// <summary>
/// Builds the scenes in code, wired as the scene files were: the references the scripts read are
/// set by hand, and every engine reference left unset is filled by an object named after its field.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.AddScene("MainMenu", MainMenuScene);
        for (int i = 1; i <= 7; i++)
        {
            // The loop variable is copied so each lambda keeps its own rock number; capturing i
            // itself would leave every builder seeing 8, its value after the loop.
            int rock = i;
            Engine.AddScene("Rock" + rock, () => RockScene(rock));
        }
    }

    static void MainMenuScene()
    {
        // Built inactive, so Engine.Frame never runs its Start or Update, and Engine.Active skips
        // it.
        Loader loader = Add<Loader>("Loader", null, false);
        loader.gameObject.tag = "Loader";
        MainMenu mm = Add<MainMenu>("MainMenu");
        mm.loader = loader;
        mm.xml = Add<XML>("XML");
        mm.ads = Add<Ads>("Ads");
        // The menu and Ads refer to each other; both links are set by hand because Fill only fills
        // engine types, never game scripts.
        mm.ads.mm = mm;

        // Each "parent: fields" string moves the listed placeholders under the parent field's
        // object; "inactive: healTimer" starts the heal timer hidden.
        PeopleItem people = Prefab<PeopleItem>("PeopleItem", "unlockButton: unlockCost", "healButton: healCost", "inactive: healTimer");
        people.greenColor = new Color(0, 1, 0);
        people.redColor = Color.red;
        mm.peopleItem = people.gameObject;
        RockItem rock = Prefab<RockItem>("RockItem", "unlockButton: unlockCost");
        rock.disabledColor = new Color(0.3f, 0.3f, 0.3f);
        rock.enabledColor = new Color(1, 0.8f, 0);
        mm.rocksItem = rock.gameObject;

        Transform ragdoll = Add<Transform>("Ragdoll");
        mm.pelvisRB = Add<Rigidbody>("Bip01 Pelvis", ragdoll);
        mm.pelvisRB.isKinematic = true;
        mm.pelvisRB.gameObject.AddComponent<BodyCollisionMM>().mm = mm;
        mm.force = mm.pelvisRB.gameObject.AddComponent<ConstantForce>();
        mm.spine = Add<Transform>("Bip01 Spine", ragdoll);
        // Layers 10 and 9 set the rock and the ground apart; the climber's parts in RockScene use
        // layer 8.
        Add<Transform>("Rock").gameObject.layer = 10;
        Add<Transform>("Ground").gameObject.layer = 9;

        // "active:" switches on objects that would start hidden; Make creates placeholders for
        // GameObject fields inactive.
        Fill(mm, "settingsPanel: langDrop natureSlider sfxSlider",
            "peoplePanel: peopleContent peopleLeft peopleRight peopleScroll",
            "rocksPanel: rocksContent rocksLeft rocksRight rocksScroll",
            "shopPanel: noadsButton noadsCost coins100Cost coins300Cost coins500Cost",
            "active: peopleRight rocksRight");
        // The handlers take no arguments, so each slider's or dropdown's new value is dropped and
        // only the call is passed on.
        mm.natureSlider.onValueChanged += v => mm.VolumeNature();
        mm.sfxSlider.onValueChanged += v => mm.VolumeSFX();
        mm.langDrop.onValueChanged += v => mm.ChangeLang();
        // A Text whose words DescriptionLoader fills from the description code "menuTitle".
        Label("Title", "menuTitle", null);
    }

    static void RockScene(int number)
    {
        // The rock is as high as the progress data says.
        XML probe = new GameObject("probe").AddComponent<XML>();
        // While a scene is being built Engine.Awake does nothing, so Awake is called by hand
        // before Load reads the saved progress. DestroyImmediate removes the probe before the
        // scene is activated.
        Engine.Call(probe, "Awake");
        probe.Load();
        // Rocks are indexed from zero, so Rock1 reads rocks[0]; a rock number past the loaded list
        // throws here.
        float height = probe.rocksxml.rocks[number - 1].rockHeight;
        UnityEngine.Object.DestroyImmediate(probe.gameObject);

        UI ui = Add<UI>("UI");
        Transform climber = Add<Transform>("Climber");
        // The fifteen names must stay in BodyPart order, because (Part)i below and every
        // parts[(int)Part.X] rely on the index matching the enum.
        GameObject[] parts = new[] { "Pelvis", "Spine", "L UpperArm", "L Forearm", "L Hand", "R UpperArm", "R Forearm", "R Hand",
            "Head", "L Thigh", "L Calf", "L Foot", "R Thigh", "R Calf", "R Foot" }.Select(n => Add<Rigidbody>("Bip01 " + n, climber).gameObject).ToArray();
        climber.position = new Vector3(0, -0.62f, 0);
        PlayerController player = parts[(int)Part.Spine].AddComponent<PlayerController>();
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].layer = 8;
            parts[i].AddComponent<Collider>();
            BodyCollision body = parts[i].AddComponent<BodyCollision>();
            body.bodyPart = (Part)i;
            body.player = player;
        }
        player.spineRB = parts[(int)Part.Spine].GetComponent<Rigidbody>();
        player.force = parts[(int)Part.Spine].AddComponent<ConstantForce>();
        player.force.force = new Vector3(0, 50, 0);
        player.leftHand = Hand(parts[(int)Part.LHand], player, true);
        player.rightHand = Hand(parts[(int)Part.RHand], player, false);
        player.lFootCollision = Foot(parts[(int)Part.LFoot], player);
        player.rFootCollision = Foot(parts[(int)Part.RFoot], player);
        player.leftSpringHand = Hinge(parts[(int)Part.LUpperArm]);
        player.leftSpringForehand = Hinge(parts[(int)Part.LForeArm]);
        player.rightSpringHand = Hinge(parts[(int)Part.RUpperArm]);
        player.rightSpringForehand = Hinge(parts[(int)Part.RForeArm]);
        player.leftSpringUp = Hinge(parts[(int)Part.LThing]);
        player.leftSpringDown = Hinge(parts[(int)Part.LCalf]);
        player.rightSpringUp = Hinge(parts[(int)Part.RThing]);
        player.rightSpringDown = Hinge(parts[(int)Part.RCalf]);
        player.playerSkin = Add<SkinnedMeshRenderer>("Skin", climber);
        player.ui = ui;
        // Player and UI share one XML component, so both work on the same loaded data.
        player.xml = ui.xml = Add<XML>("XML");
        ui.player = player;
        ui.ads = Add<Ads>("Ads");

        player.cameraTransform = Add<Camera>("Main Camera").transform;
        player.cameraTransform.position = new Vector3(0, 0, -10);
        Parallax background = Add<Parallax>("Background");
        background.scrollSpeed = 0.5f;
        background.tileSizeZ = 20;
        player.bgTransform = background.transform;
        player.stonesEmitter = Add<ParticleSystem>("stonesEmitter");
        ParticlesCollision sparks = player.stonesEmitter.gameObject.AddComponent<ParticlesCollision>();
        sparks.baseParticle = player.stonesEmitter;
        sparks.collisionParticle = Add<ParticleSystem>("Sparks");
        // Runs after the hand-set links because Fill leaves every non-null field alone and only
        // adds placeholders for the rest; called earlier it would add placeholders for those
        // fields too.
        Fill(player);

        // The editor extruded the outline into the ground; its notch makes it concave.
        Extruder outline = Add<Extruder>("Rock" + number);
        // A box 20 wide from y -5 up to the rock's height, with a 3-unit notch at the top centre.
        // For height 12 the top runs from (10, 12) to (1, 12), dips to (0, 9) and rises to (-1,
        // 12).
        outline.gameObject.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-10, -5), new Vector2(10, -5),
            new Vector2(10, height), new Vector2(1, height), new Vector2(0, height - 3), new Vector2(-1, height), new Vector2(-10, height) };
        outline.Extrude();
        CupController cup = Add<CupController>("Cup");
        cup.ui = ui;
        // The cup's y is height - 0.62, the same offset below the top that the climber starts
        // below zero.
        cup.transform.position = new Vector3(0, height - 0.62f, 0);
        WaterContact water = Add<WaterContact>("Water");
        water.player = player;
        Fill(water);

        // Built inactive, so Engine.Active does not count it among the cameras.
        Camera shareCamera = Add<Camera>("shareCamera", null, false);
        shareCamera.targetTexture = new RenderTexture(256, 256, 24);
        ui.shareCamera = shareCamera.transform;
        // A parent can be any field holding a GameObject or component; "shareCamera:" moves the
        // share labels under the camera object set just above.
        Fill(ui, "settingsPanel: natureSlider sfxSlider", "tutorialPanel: tutorial",
            "endPanel: endHeader endHeight endTimer endCoins endNewRecord sharedPic", "shareCamera: shareRock shareHeight shareTime");
        ui.natureSlider.onValueChanged += v => ui.VolumeNature();
        ui.sfxSlider.onValueChanged += v => ui.VolumeSFX();
        // ui.anim and ui.pausePanel exist only because the Fill call above created them, so these
        // lines must stay after it.
        Fill(ui.anim.gameObject.AddComponent<UIEvents>());
        Label("PauseHeader", "pauseHeader", ui.pausePanel.transform);
    }

    static HandCollision Hand(GameObject part, PlayerController player, bool isLeft)
    {
        HandCollision hand = part.AddComponent<HandCollision>();
        hand.player = player;
        hand.isLeft = isLeft;
        return hand;
    }

    static FootCollision Foot(GameObject part, PlayerController player)
    {
        FootCollision foot = part.AddComponent<FootCollision>();
        foot.player = player;
        foot.spineRB = player.spineRB;
        return foot;
    }

    static HingeJoint Hinge(GameObject part)
    {
        HingeJoint hinge = part.AddComponent<HingeJoint>();
        hinge.useSpring = true;
        // Every limb hinge gets the same spring, 500 with damper 50.
        hinge.spring = new JointSpring { spring = 500, damper = 50 };
        return hinge;
    }

    static void Label(string name, string code, Transform parent)
    {
        // The Text gets a DescriptionLoader carrying the code its words are looked up by.
        Add<Text>(name, parent).gameObject.AddComponent<DescriptionLoader>().descriptionCode = code;
    }

    /// <summary>
    /// A GameObject already carries a Transform, so Add&lt;Transform&gt; returns that one instead
    /// of adding a second; any other T is added. The object is parented and its active state set
    /// before the component goes on.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    static T Prefab<T>(string name, params string[] layout) where T : Component, new()
    {
        // Filled before it is marked, so that Prefab's walk over the children also marks the
        // placeholders as assets.
        T item = Add<T>(name);
        Fill(item, layout);
        Engine.Prefab(item.gameObject);
        return item;
    }

    /// <summary>
    /// Sets every unset engine field of the script to a new object named after the field: a child
    /// of the script's object (an inactive one for a GameObject), or an asset; arrays get ten.
    /// Each layout line "parent: fields" moves those fields' objects under the parent field's
    /// object; "active:" and "inactive:" set their state.
    /// </summary>
    static void Fill(Component owner, params string[] layout)
    {
        // Only fields whose type, or array element type, comes from the engine assembly and
        // derives from UnityEngine.Object are filled; game scripts and plain values are left to
        // the builders.
        Assembly engine = typeof(GameObject).Assembly;
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            if (type.Assembly != engine || !typeof(UnityEngine.Object).IsAssignableFrom(type) || f.GetValue(owner) != null) continue;
            if (!f.FieldType.IsArray) f.SetValue(owner, Make(type, f.Name, owner));
            else
            {
                // An array field gets ten elements named after the field with 0 to 9 appended,
                // such as "icons0" to "icons9".
                var items = Array.CreateInstance(type, 10);
                for (int i = 0; i < 10; i++) items.SetValue(Make(type, f.Name + i, owner), i);
                f.SetValue(owner, items);
            }
        }
        foreach (string line in layout)
        {
            // The part before the colon names a field or "active"/"inactive"; the words after it
            // name the fields to move or switch.
            string[] sides = line.Split(':');
            foreach (string field in sides[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                GameObject go = ObjectOf(owner, field);
                if (sides[0] == "active" || sides[0] == "inactive") go.SetActive(sides[0] == "active");
                else go.transform.parent = ObjectOf(owner, sides[0]).transform;
            }
        }
    }

    static object Make(Type type, string name, Component owner)
    {
        // Types that are neither components nor GameObject become nameable assets with no object.
        // A component gets a new child object of the owner to sit on, and a GameObject field gets
        // an inactive child.
        if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        var go = new GameObject(name);
        go.transform.parent = owner.transform;
        if (type == typeof(GameObject)) go.SetActive(false);
        return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.AddComponent(type);
    }

    static GameObject ObjectOf(Component owner, string field)
    {
        object value = owner.GetType().GetField(field).GetValue(owner);
        // Accepts a field holding either a GameObject or a component; any other value makes the
        // cast throw.
        return value as GameObject ?? ((Component)value).gameObject;
    }
}
