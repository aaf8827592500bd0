/*
 * Each builder creates GameObjects with Obj, attaches components through the helpers below and
 * assigns their fields directly, with Set reaching fields by reflection. Host.Load passes the
 * builder chosen by its key in Builders to SceneManager.LoadScene. Objects meant for spawning are
 * built once and passed to Engine.MakePrefab, and the result is stored in the prefab fields. Order
 * matters inside a builder: ScreensManager and RunningDebug exist before their methods are bound
 * as listeners, and screens are deactivated only after their children are built. Clips gives an
 * object an Animator whose clips call AnimationEvents methods at set times.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes, built in code as a scene file would hold them: objects, components, field values, prefabs,
/// animation clip events and the wiring of buttons and input fields. Sprites are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The keys are the scene names Program accepts as its first argument, with "main" as its
    /// default.
    /// </summary>
    public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>
    {
        ["main"] = MainScene,
        ["throw-fishes"] = ThrowFishesScene,
        ["throw-object"] = ThrowObjectScene,
        ["sequences"] = SequencesScene,
        ["rope"] = RopeScene,
    };

    /// <summary>
    /// Program prints these names when the requested scene is not found.
    /// </summary>
    public static IEnumerable<string> Names => Builders.Keys;

    public static void MainScene()
    {
        // Made first, because the sea and several labels and effects below are parented to its
        // transform.
        var camera = Camera();
        Obj("FPSManager", 0, 0).AddComponent<FPSManager>();

        var surface = Sprite(Obj("WaterSurface", 0, 0), "water surface", 8, 1, 5);
        // A child of the camera, so the sea sprite moves with the camera.
        var sea = Obj("Sea", 0, 0, camera.transform);
        Sprite(sea, "sea", 6, 10, -20);
        var background = sea.AddComponent<SeaBackground>();
        background.topSp = surface;
        background.bgColors = new[] { new Color(0.4f, 0.8f, 1f), new Color(0.2f, 0.5f, 0.8f), new Color(0.1f, 0.3f, 0.6f), new Color(0.05f, 0.1f, 0.3f) };
        // The label is built as an ordinary object with empty white text and then passed to
        // Engine.MakePrefab. Every prefab in this file is made the same way.
        background.depthIndicatorPrefab = Engine.MakePrefab(Tmp(Obj("DepthLabel", 0, 0), "", Color.white).gameObject);
        background.shallowMountains = new[] { new Sprite("mountain", 5, 3), new Sprite("rocks", 4, 2) };
        background.deepMountains = new[] { new Sprite("deep mountain", 6, 4) };
        // A null sprite name leaves the renderer's sprite empty, so this prefab carries only its
        // sorting order of -15.
        background.mountainPrefab = Engine.MakePrefab(Sprite(Obj("Mountain", 0, 0), null, 0, 0, -15).gameObject);
        background.bubblesPrefab = Engine.MakePrefab(Sprite(Obj("Bubbles", 0, 0), "bubbles", 0.5f, 1, -5).gameObject);
        background.bubblesSpawnTime = new Vector2(1, 3);

        var levels = Obj("LevelCostIncomeManager", 0, 0).AddComponent<LevelCostIncomeManager>();
        var game = Obj("GameController", 0, 0).AddComponent<GameController>();
        game._levelCostIncomeManager = levels;
        // fishPrefab and fishTypes are set through reflection, so they may be non-public. A
        // misspelt field name makes GetField return null and SetValue throw.
        Set(game, "fishPrefab", Engine.MakePrefab(FishObject()));
        // Counts fall 12, 8, 5 from small to large. Only the small type squirms, and FishType
        // gives it no above-net or in-net sprites.
        Set(game, "fishTypes", new[]
        {
            FishType(Fish.FishModel.Small, 12, "small fish", 0.6f, 0.3f, true),
            FishType(Fish.FishModel.Medium, 8, "medium fish", 1f, 0.5f, false),
            FishType(Fish.FishModel.Large, 5, "large fish", 1.6f, 0.8f, false),
        });

        var boat = Obj("Boat", 0.3f, 0.6f).AddComponent<Boat>();
        boat.body = Sprite(Obj("BoatBody", 0, 0, boat.transform), "boat", 3, 1, 10).gameObject;
        // Local to the boat body, which is itself a child of the boat at (0.3, 0.6).
        boat.ringFromBoat = Obj("BoatRing", 0.5f, 0.6f, boat.body.transform).transform;
        boat.DefaultNetSprite = new Sprite("net on boat", 0.6f, 0.6f);
        boat.UnderWaterNetSprite = new Sprite("net rope", 0.1f, 0.6f);
        // A root object, not a child of the boat. The same object serves as the main-screen net
        // and the net ring, and it later hosts the net's animator.
        var boatNet = Sprite(Obj("BoatNet", 0.8f, 1.2f), null, 0, 0, 11).gameObject;
        boat.mainScreenNet = boatNet;
        boat.ringFromNet = boatNet.transform;
        // The sailor sits on the boat body and later gets its own animator.
        var sailor = Sprite(Obj("Sailor", -0.5f, 1f, boat.body.transform), "sailor", 0.6f, 1.2f, 11).gameObject;

        var canvas = Obj("Canvas", 0, 0);
        var screens = Obj("ScreensManager", 0, 0).AddComponent<ScreensManager>();
        var main = Obj("MainScreen", 0, 0, canvas.transform);
        screens.mainScreen = main;
        screens.walletMoney = Text("wallet", main);
        // The listener is a method of this screens instance, so the manager must exist before its
        // buttons.
        screens.lengthButton = Button("length", main, screens.BuyLength);
        // Value and cost texts are children of their button, so they share its active state.
        screens.lengthValueText = Text("lengthValue", screens.lengthButton.gameObject);
        screens.lengthCostText = Text("lengthCost", screens.lengthButton.gameObject);
        screens.strengthButton = Button("strength", main, screens.BuyStrength);
        screens.strengthValueText = Text("strengthValue", screens.strengthButton.gameObject);
        screens.strengthCostText = Text("strengthCost", screens.strengthButton.gameObject);
        screens.offlineButton = Button("offline", main, screens.BuyOfflineEarnings);
        screens.offlineValueText = Text("offlineValue", screens.offlineButton.gameObject);
        screens.offlineCostText = Text("offlineCost", screens.offlineButton.gameObject);
        screens.gameScreen = Obj("GameScreen", 0, 0, canvas.transform);
        // Built under the game screen and handed to PlayController later, so show lists it only
        // while the game screen is active.
        var fishIndicator = Text("fishIndicator", screens.gameScreen);
        screens.earnScreen = Obj("EarnScreen", 0, 0, canvas.transform);
        screens.endWalletMoney = Text("endWallet", screens.earnScreen);
        screens.earnedMoney = Text("earned", screens.earnScreen);
        screens.fishingEndDesc = Text("fishingEnd", screens.earnScreen, "Your catch");
        screens.offlineEarnDesc = Text("offlineEarn", screens.earnScreen, "While you were away");
        // The collect button is not stored; Host reaches it by name with "click collect".
        Button("collect", screens.earnScreen, screens.CollectMoney);
        screens.endScreenCollectDouble = Button("double", screens.earnScreen, screens.DoubleMoneyButton);
        // These screens are deactivated after their children are built, so only the main screen
        // starts active. Host cannot find the game or earn screens' buttons until those screens
        // are activated.
        screens.gameScreen.SetActive(false);
        screens.earnScreen.SetActive(false);

        var debug = Obj("RunningDebug", 0, 0).AddComponent<RunningDebug>();
        // These fields share the names length, strength and offline with the main-screen buttons.
        // Host's Find<InputField> and Find<Button> tell them apart by type.
        debug.lengthIF = Field("length", debug.gameObject, debug.onInputLength);
        debug.strengthIF = Field("strength", debug.gameObject, debug.onInputStrength);
        debug.offlineEarnIF = Field("offline", debug.gameObject, debug.onInputOfflineEarn);

        var net = Obj("Net", 0.8f, 0.4f);
        var play = net.AddComponent<PlayController>();
        // A trigger box of 1.4 by 1 units. With gravityScale 0, the body does not fall.
        var netCollider = net.AddComponent<BoxCollider2D>();
        netCollider.size = new Vector2(1.4f, 1f);
        netCollider.isTrigger = true;
        net.AddComponent<Rigidbody2D>().gravityScale = 0;
        // The rope's LineRenderer sits on a child of the net.
        Obj("Rope", 0, 0, net.transform).AddComponent<LineRenderer>();
        // Five net sprites, each a child of the net and each built inactive by NetSprite.
        play.smallNet = NetSprite("SmallNet", net, 1.4f, 1.2f);
        play.smallToMidiumNet = NetSprite("SmallToMediumNet", net, 1.6f, 1.4f);
        play.mediumToLargeNet = NetSprite("MediumToLargeNet", net, 2f, 1.6f);
        play.mediumNet = NetSprite("MediumNet", net, 1.8f, 1.5f);
        play.largeNet = NetSprite("LargeNet", net, 2.2f, 1.8f);
        play.hookedPosition = Obj("Hook", 0, -1, net.transform).transform;
        // The idle position equals the net's starting position, (0.8, 0.4).
        play.netIdlePosition = Obj("NetIdlePosition", 0.8f, 0.4f).transform;
        play.netVerticalX = Obj("NetVerticalX", 0.8f, 0).transform;
        play.fishNetWaterSurface = Obj("NetWaterSurface", 0.8f, 0).transform;
        // A child of the camera, 4 units above its centre, so the depth text moves with it.
        play.depthText = Tmp(Obj("DepthText", 0, 4, camera.transform), "", Color.white);
        play.accuFishEarn = Tmp(Obj("AccuFishEarn", 0, 2.5f), "", Color.black);
        play.accuFishEarn.gameObject.SetActive(false);
        play.fishIndicator = fishIndicator;
        play.boat = boat;
        play.rareFishCele = Obj("RareFishCelebration", 0, 0, camera.transform).AddComponent<ParticleSystem>();
        play.celeFishingEarn = Obj("EarnCelebration", 0, 2.5f).AddComponent<ParticleSystem>();
        play.catchAnimPrefab = Engine.MakePrefab(Tmp(Obj("CatchText", 0, 0), "", Color.white).gameObject);
        play.aFishEarnAnimPrefab = FishEarnPrefab();
        play.rareFishColor = new Color(1f, 0.8f, 0.2f);
        // Four keys from (0, 0) to (1, 1), reaching 0.1 at time 0.2 and 0.9 at time 0.8.
        play.diveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 0.1f), new Keyframe(0.8f, 0.9f), new Keyframe(1, 1));
        play.riseEase = Ease.InOutQuad;
        // Rises from 0 to 2 at the half-way point and returns to 0 at the end.
        play.fishThrowTrace = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 2), new Keyframe(1, 0));
        // The net's release clip calls ReleaseNetComplete at 0.5s and Dive at 1.5s. Its draw_in
        // clip calls DrawInNetComplete at 0.5s.
        play.netAnim = Clips(boatNet, ("release", 0.5f, "ReleaseNetComplete"), ("release", 1.5f, "Dive"), ("draw_in", 0.5f, "DrawInNetComplete"));
        // The sailor's release clip calls SailorReleaseHandContraction at 0.3s, and its draw_in
        // clip calls ThrowFishes at 0.8s.
        play.sailorAnim = Clips(sailor, ("release", 0.3f, "SailorReleaseHandContraction"), ("draw_in", 0.8f, "ThrowFishes"));
        var zone = Obj("StartZone", 0, 0).AddComponent<RectTransform>();
        // In pixels from the bottom left of the 540x960 screen, the zone spans the full width and
        // y 240 to 720, the middle half of the height.
        zone.rect = new Rect(0, 240, 540, 480);
        play.startButtonZone = zone;

        var clouds = Obj("Clouds", 0, 3.5f).AddComponent<Clouds>();
        clouds.cloudSprites = new List<Sprite> { new Sprite("cloud", 1.5f, 0.6f), new Sprite("small cloud", 1f, 0.4f) };
        clouds.count = 4;
        clouds.cloudPrefab = Engine.MakePrefab(Sprite(Obj("Cloud", 0, 0), null, 0, 0, 7).gameObject);
        var dayNight = Obj("DayNight", 0, 0).AddComponent<DayNight>();
        dayNight.clouds = clouds;
        // Star i sits at x = -2.4 + 1.2i, giving -2.4, -1.2, 0, 1.2 and 2.4. Its y alternates
        // between 3.2 and 4.4.
        dayNight.stars = new Star[5];
        for (int i = 0; i < 5; i++)
            dayNight.stars[i] = Sprite(Obj("Star" + i, -2.4f + i * 1.2f, 3.2f + (i % 2) * 1.2f), "star", 0.2f, 0.2f, 6).gameObject.AddComponent<Star>();
    }

    static GameObject Camera()
    {
        var camera = Obj("Main Camera", 0, 0);
        // The tag lets Camera.main find this camera. An orthographic size of 5 gives a view 10
        // units tall and 10 × 540/960 = 5.625 units wide.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 5;
        return camera;
    }

    public static void ThrowFishesScene()
    {
        Camera();
        var thrower = Obj("ThrowFishes", 0, 0).AddComponent<ThrowFishes>();
        // Five small fish, matching the five Fish objects made as children of the thrower below.
        // Their depths run from -1 to -3.
        thrower.FishType = FishType(Fish.FishModel.Small, 5, "small fish", 0.6f, 0.3f, true);
        thrower.FishType.upperDepth = -1;
        thrower.FishType.lowerDepth = -3;
        // Peaks at 1.5 half-way and ends at -2.
        thrower.fishThrowTrace = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1.5f), new Keyframe(1, -2));
        for (int i = 0; i < 5; i++) FishObject(thrower.transform);
    }

    public static void ThrowObjectScene()
    {
        Camera();
        var thrown = Sprite(Obj("ThrownObject", 2, -3), "ball", 0.5f, 0.5f, 0).gameObject.AddComponent<ThrowObject>();
        thrown.GetComponent<Rigidbody2D>().simulated = false;
    }

    public static void SequencesScene()
    {
        Camera();
        Obj("Sequences", 0, 0).AddComponent<Sequences>().target = Sprite(Obj("Target", 0, 0), "target", 1, 1, 0).transform;
    }

    /// <summary>The rope hangs from the water surface to a net that the scene swings from side to side.</summary>
    public static void RopeScene()
    {
        Camera();
        var net = Sprite(Obj("RopeNet", -2, -3), "net", 1.4f, 1.2f, 0).transform;
        var rope = Obj("RopeController", 0, 0).AddComponent<RopeController>();
        Obj("Rope", 0, 0, rope.transform).AddComponent<LineRenderer>();
        rope.netPosition = net;
        rope.waterSurface = Obj("WaterSurface", 0, 0).transform;
        rope.enableLine = true;
        // The net at x -2 tweens to x 2 over 1.5s with InOutQuad easing. SetLoops(-1, Yoyo) plays
        // it back and forth without end.
        net.DOMoveX(2, 1.5f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }

    static Fish FishObject(Transform parent = null)
    {
        var go = Obj("Fish", 0, 0, parent);
        // Tagged "Fish"; its SpriteRenderer gets no sprite here.
        go.tag = "Fish";
        go.AddComponent<SpriteRenderer>();
        var fish = go.AddComponent<Fish>();
        fish.xScaleAnimDuration = 0.5f;
        // The halo is a child drawn at sorting order -1.
        fish.haloSp = Sprite(Obj("Halo", 0, 0, go.transform), "halo", 1, 1, -1);
        return fish;
    }

    static Fish.FishType FishType(Fish.FishModel model, int count, string name, float width, float height, bool squirm)
    {
        // Small fish get no above-net or in-net sprites, normal or rare. Other types get suffixed
        // names, for example "rare medium fish in net".
        bool small = model == Fish.FishModel.Small;
        return new Fish.FishType
        {
            Model = model,
            fishCount = count,
            squirm = squirm,
            moveTrack = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.5f), new Keyframe(1, 0)),
            DefaultSprite = new Sprite(name, width, height),
            AboveSprite = small ? null : new Sprite(name + " above net", width, height),
            InSprite = small ? null : new Sprite(name + " in net", width, height),
            specialDefaultSprite = new Sprite("rare " + name, width, height),
            specialAboveSprite = small ? null : new Sprite("rare " + name + " above net", width, height),
            specialInSprite = small ? null : new Sprite("rare " + name + " in net", width, height),
        };
    }

    static GameObject FishEarnPrefab()
    {
        var go = Obj("FishEarn", 0, 0);
        var earn = go.AddComponent<AFishEarn>();
        // The text is on the same object as AFishEarn. The icon is on a child 0.8 units to its
        // left, with no sprite and sorting order 16.
        earn.earnText = Tmp(go, "", Color.black);
        earn.fishSprite = Sprite(Obj("FishEarnIcon", -0.8f, 0, go.transform), null, 0, 0, 16);
        return Engine.MakePrefab(go);
    }

    static GameObject NetSprite(string name, GameObject net, float width, float height)
    {
        // The sprite is named after the object and drawn at sorting order 12, and the object
        // starts inactive.
        var go = Sprite(Obj(name, 0, 0, net.transform), name, width, height, 12).gameObject;
        go.SetActive(false);
        return go;
    }

    /// <summary>An animator whose clips, started by trigger, call AnimationEvents methods at the given times.</summary>
    static Animator Clips(GameObject go, params (string trigger, float time, string method)[] events)
    {
        // The Animator sends each event's method to this object, so the AnimationEvents component
        // must be on the same object.
        go.AddComponent<AnimationEvents>();
        var animator = go.AddComponent<Animator>();
        // AddEvent keeps each trigger's events sorted by time, so the order given here does not
        // matter.
        foreach (var e in events) animator.AddEvent(e.trigger, e.time, e.method);
        return animator;
    }

    static GameObject Obj(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        // Parenting comes before setting localPosition, so x and y are relative to the parent.
        // Root objects take them as their position.
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static SpriteRenderer Sprite(GameObject go, string sprite, float width, float height, int order)
    {
        var sp = go.AddComponent<SpriteRenderer>();
        // With a null name, no sprite is assigned and width and height are ignored.
        if (sprite != null) sp.sprite = new Sprite(sprite, width, height);
        sp.sortingOrder = order;
        return sp;
    }

    static TextMeshPro Tmp(GameObject go, string text, Color color)
    {
        var tmp = go.AddComponent<TextMeshPro>();
        tmp.text = text;
        tmp.color = color;
        return tmp;
    }

    static Text Text(string name, GameObject parent, string text = "")
    {
        var t = Obj(name, 0, 0, parent.transform).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Button(string name, GameObject parent, Action onClick)
    {
        var b = Obj(name, 0, 0, parent.transform).AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    static InputField Field(string name, GameObject parent, Action<string> onEndEdit)
    {
        var f = Obj(name, 0, 0, parent.transform).AddComponent<InputField>();
        f.onEndEdit.AddListener(onEndEdit);
        return f;
    }

    /// <summary>
    /// Looks up an instance field, public or not, by exact name. A value of the wrong type makes
    /// SetValue throw.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
