/*
 * Registers scene builders under their names in Application.scenes and builds each scene in code.
 * Gallery makes two roots, IdleScene (active) and PlayScene (inactive), plus a Manager object
 * whose components get their serialized fields from the objects just built. Scripts look UI up by
 * child name, UpgradeManager for one as Canvas/Down/upgrade and Canvas/Pop/UpgradePop/bg, so names
 * and nesting here must match those paths. Objects passed through Prefab serve as templates,
 * registered in Resources.registry or handed to manager fields. Xiliang builds the full Gallery
 * and adds its guides; Wheel is a single object.
 */
using System;
using System.IO;
using System.Linq;
using BitBenderGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects that the game's scene files would hold, with the child names and
/// serialized fields that the scripts look up. Art is blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// AreaFrameCount needs an entry for each of the HallCount halls; its 13 entries sum to 58, the
    /// number of frames built.
    /// </summary>
    public const int HallCount = 13;
    public static readonly int[] AreaFrameCount = { 3, 4, 4, 6, 6, 4, 5, 5, 3, 5, 5, 4, 4 };

    public static void Register()
    {
        Application.scenes["Gallery"] = () => Gallery();
        Application.scenes["Xiliang"] = Xiliang;
        Application.scenes["Test2"] = () => new GameObject("Test2").AddComponent<Test2>();
        Application.scenes["TestScene"] = () => new GameObject("Test").AddComponent<Test>();
        Application.scenes["Wheel"] = Wheel;
    }

    static Transform Node(Transform parent, string name, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        Transform t = new GameObject(name).transform;
        // Parenting keeps local values, so x, y and z are local to the parent; the object is
        // switched off only after it is placed.
        if (parent != null) t.SetParent(parent, false);
        t.localPosition = new Vector3(x, y, z);
        if (!active) t.gameObject.SetActive(false);
        return t;
    }

    static T Add<T>(Transform parent, string name, bool active = true) where T : Component
    {
        // The component sits on a new child named name, not on parent itself.
        return Node(parent, name, active: active).gameObject.AddComponent<T>();
    }

    static Text Label(Transform parent, string name, string text = "")
    {
        Text label = Add<Text>(parent, name);
        label.text = text;
        return label;
    }

    static Button Btn(Transform parent, string name, bool active = true)
    {
        Transform t = Node(parent, name, active: active);
        // Each button node gets an Image as well as the Button, so Tap finds the Button on the
        // named node itself.
        t.gameObject.AddComponent<Image>();
        return t.gameObject.AddComponent<Button>();
    }

    /// <summary>A prefab is kept out of the scene: it never wakes, and only its copies run.</summary>
    static GameObject Prefab(Transform t)
    {
        t.gameObject.inScene = false;
        return t.gameObject;
    }

    static Texture2D Blank(int size, Color color, string name = "")
    {
        Texture2D texture = new Texture2D(size, size) { name = name };
        // Every pixel is set one call at a time, size squared calls: 65536 for the 256 texture.
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++) texture.SetPixel(x, y, color);
        }
        return texture;
    }

    static Sprite Art(Texture2D texture, string name)
    {
        // The sprite covers the whole texture with its pivot at the bottom-left corner.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    static Sprite[] Arts(Texture2D texture, string prefix, int count)
    {
        // Numbering starts at 1: Arts(t, "shop", 7) gives shop_画作1 to shop_画作7, all sharing one
        // texture.
        return Enumerable.Range(0, count).Select(i => Art(texture, prefix + "_画作" + (i + 1))).ToArray();
    }

    static void Marker(Transform parent, string name, float x, float z)
    {
        // A marker is a point with children a and b one unit either side of it along z.
        Transform marker = Node(parent, name, x, 0, z);
        Node(marker, "a", 0, 0, -1);
        Node(marker, "b", 0, 0, 1);
    }

    static void Finger(Transform parent)
    {
        Add<Image>(parent, "finger");
        Node(parent, "start");
        Node(parent, "end", 0, -50);
    }

    static void Stars(Transform parent, int count)
    {
        for (int i = 0; i < count; i++) Add<Image>(parent, "star" + i);
    }

    public static string DataPath(string file)
    {
        // Data files are looked up in a data folder beside the running program, not in the working
        // directory.
        return Path.Combine(AppContext.BaseDirectory, "data", file);
    }

    static void Gallery()
    {
        Transform idle = Node(null, "IdleScene");
        Transform play = Node(null, "PlayScene", active: false);
        // Manager is a third root outside both scenes, so switching either scene off leaves the
        // managers active.
        GameObject manager = new GameObject("Manager");

        // Idle camera and UI.
        Transform cameraTrans = Node(idle, "MainCamera", 0, 40, -20);
        cameraTrans.gameObject.tag = "MainCamera";
        // The camera sits 40 up and 20 back from the idle origin, tilted 45 degrees down toward
        // the hall row along x.
        cameraTrans.localEulerAngles = new Vector3(45, 0, 0);
        Camera camera = cameraTrans.gameObject.AddComponent<Camera>();
        camera.orthographicSize = 31;
        cameraTrans.gameObject.AddComponent<TouchInputController>();
        cameraTrans.gameObject.AddComponent<MobileTouchCamera>();

        Transform canvas = Node(idle, "Canvas");
        Add<Image>(canvas, "mask", false);
        Transform top = Node(canvas, "Top", 0, 600);
        Transform goldBar = Node(top, "gold");
        Add<Image>(goldBar, "gold");
        // The gold text is tagged money, so it can be found by tag rather than by path.
        Label(goldBar, "Text").gameObject.tag = "money";
        Label(Node(top, "reward"), "Text");
        Label(Node(top, "star"), "Text");
        Transform down = Node(canvas, "Down", 0, -600);
        Btn(Node(down, "purchase"), "btn");
        Transform robotEnter = Node(down, "robot");
        Add<Image>(robotEnter, "fill");
        Btn(robotEnter, "btn");
        Btn(Node(down, "upgrade"), "btn");

        Transform pop = Node(canvas, "Pop");
        Transform shopPop = Node(pop, "ShopPop", active: false);
        Transform shopContent = Node(shopPop, "content");
        Btn(shopContent, "back");
        Node(Node(Node(shopContent, "Scroll"), "Viewport"), "Content");
        Transform enter = Node(Node(shopContent, "enterPop", active: false), "content");
        Btn(enter, "back");
        Label(enter, "name");
        Label(enter, "rate");
        Label(Btn(enter, "enterBtn").transform, "price");
        Label(Btn(enter, "adBtn", false).transform, "price");
        Label(enter, "cellName");
        Add<Image>(enter, "image");
        // The nested maxStar/star/star node holds star0 to star7.
        Stars(Node(Node(Node(enter, "maxStar"), "star"), "star"), 8);

        Transform packagePop = Node(pop, "PackagePop");
        Btn(packagePop, "backBtn");
        Transform cellInfo = Node(Node(packagePop, "CellPop", active: false), "content");
        Btn(cellInfo, "backBtn");
        Add<Image>(Node(cellInfo, "frame"), "target");
        Label(cellInfo, "name");
        Label(Label(cellInfo, "rate").transform, "text");
        Transform rewardInfo = Node(cellInfo, "reward");
        Label(rewardInfo, "cur");
        Label(rewardInfo, "add");
        Label(rewardInfo, "down");
        Btn(cellInfo, "cancelBtn");
        Label(Btn(cellInfo, "saleBtn").transform, "price");
        Node(cellInfo, "displaying");
        Node(Node(Node(packagePop, "Scroll"), "Viewport"), "Content");
        Transform curPainting = Node(packagePop, "curPainting");
        Add<Image>(curPainting, "target");
        Label(curPainting, "name");
        Label(Label(curPainting, "rate").transform, "text");
        Label(Node(curPainting, "reward"), "text");
        Label(Btn(curPainting, "saleBtn").transform, "price");
        Btn(curPainting, "cancelBtn");

        Transform doorPop = Node(Node(pop, "DoorUnlockPop", active: false), "content");
        Label(doorPop, "title");
        Label(Node(doorPop, "unlockShop"), "text");
        Label(Node(doorPop, "rateLimit"), "text");
        Label(Node(doorPop, "frameCount"), "text");
        Label(Btn(doorPop, "unlockBtn").transform, "price");
        Btn(doorPop, "backBtn");

        Transform offline = Node(Node(pop, "OfflinePop", active: false), "bg");
        Label(offline, "reward");
        Btn(offline, "claimBtn");

        Transform robotPop = Node(Node(pop, "RobotPop", active: false), "bg");
        robotPop.localScale = Vector3.one * 0.84f;
        Btn(robotPop, "backBtn");
        Btn(robotPop, "openBtn");

        Transform upgradePop = Node(Node(pop, "UpgradePop", active: false), "bg");
        Label(upgradePop, "level");
        Label(upgradePop, "price");
        Btn(upgradePop, "upgradeBtn");
        Btn(upgradePop, "backBtn");

        Transform guide = Node(canvas, "Guide");
        Add<Image>(guide, "mask", false);
        Btn(guide, "skipBtn", false);
        Transform bofu = Node(guide, "bofu", active: false);
        Label(bofu, "content");
        Node(bofu, "arrow");
        // Each guide step gets a finger with start and end points; only buy1 also gets a button.
        foreach (string step in new[] { "buy1", "buy2", "buy3", "put1", "put2", "put3", "put4", "buyEnd" })
        {
            Transform stepTrans = Node(guide, step, active: false);
            Finger(stepTrans);
            if (step == "buy1") Btn(stepTrans, "btn");
        }
        Transform xieshen = Node(guide, "xieshen", active: false);
        Label(xieshen, "content");
        Btn(xieshen, "buy");
        Btn(xieshen, "cancel");

        // The halls: hall h lies around x = 40h, its frames on the back wall at z = 30.
        Transform areaPoint = Node(idle, "AreaPoint");
        // Two outside routes, as x and z: outside0 enters at (-40, 10) and exits at (-25, 15),
        // outside1 at (-40, 30) and (-25, 25).
        for (int i = 0; i < 2; i++)
        {
            Transform outside = Node(areaPoint, "outside" + i);
            Marker(outside, "enter", -40, 10 + 20 * i);
            Marker(outside, "exit", -25, 15 + 10 * i);
        }
        for (int h = 0; h < HallCount; h++)
        {
            Transform hall = Node(areaPoint, "hall" + h);
            // Hall h's route runs along x at 40h-15, 40h-5, 40h+5 and 40h+15; hall 2 gives 65, 75,
            // 85 and 95.
            Marker(hall, "enter", 40 * h - 15, 20);
            Transform path = Node(hall, "path");
            Marker(path, "p0", 40 * h - 5, 15);
            Marker(path, "p1", 40 * h + 5, 15);
            Marker(hall, "exit", 40 * h + 15, 20);
        }
        Node(idle, "customerParent");

        Transform doors = Node(idle, "Door");
        for (int i = 1; i < HallCount; i++)
        {
            // Doors start at 1: door i stands at x 40i-20, halfway between hall i-1 and hall i, so
            // hall 0 has none. Its box is 2 wide in x and 20 deep in z, a thin wall between halls.
            Transform door = Node(doors, "door" + i, 40 * i - 20, 0, 20);
            door.gameObject.AddComponent<DoorCell>();
            door.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 8, 20);
            Transform bg = Node(Node(door, "door_unlock", 0, 10, active: false), "bg");
            Add<TextMesh>(bg, "price");
            Node(Node(bg, "fillBg"), "fill");
        }

        Transform robots = Node(idle, "Robot");
        for (int h = 0; h < HallCount; h++)
        {
            // Robot group h sits at x 40h-20; its path points at local x 40 and 0 land at world x
            // 40h+20 and 40h-20, spanning hall h.
            Transform group = Node(robots, "robot" + h, 40 * h - 20, 0.6f, 27);
            Transform moving = Node(group, "robot");
            Transform body = Node(moving, "Robot");
            body.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2, 1.5f);
            body.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            Node(group, "initPos");
            Transform path = Node(group, "path");
            Node(path, "p0", 40);
            Node(path, "p1", 0);
        }

        Transform frames = Node(idle, "Frames");
        Transform[] frameTrans = new Transform[AreaFrameCount.Sum()];
        int frameIndex = 0;
        for (int h = 0; h < HallCount; h++)
        {
            for (int k = 0; k < AreaFrameCount[h]; k++)
            {
                // Frames in a hall are centred on 40h and 6 apart: hall 0 with 3 frames gives x
                // -6, 0 and 6; hall 3 with 6 gives 105 to 135. Frame numbers run on across halls,
                // so hall 1 holds frame3 to frame6.
                Transform frame = Node(frames, "frame" + frameIndex, 40 * h + (k - (AreaFrameCount[h] - 1) / 2f) * 6, 3, 30);
                frame.gameObject.AddComponent<PaintingCell>();
                Transform painting = Node(frame, "painting");
                // The painting is turned half round and scaled to a 4 by 3 panel, 0.2 deep.
                painting.localEulerAngles = new Vector3(0, 180, 0);
                painting.localScale = new Vector3(4, 3, 0.2f);
                painting.gameObject.AddComponent<MeshRenderer>();
                Node(frame, "bound", 0, 3);
                // Each frame's path point p0 lies 8 units toward smaller z from the wall, on the
                // camera's side.
                Marker(Node(frame, "path"), "p0", 0, -8);
                frameTrans[frameIndex++] = frame;
            }
        }

        Transform cars = Node(idle, "Cars");
        Transform carPath = Node(idle, "CarPath");
        for (int i = 0; i < 2; i++)
        {
            Node(cars, "car" + i);
            Transform path = Node(carPath, "path" + i);
            // Path 0 runs at z -20 from x -60 to 520 and path 1 at z -30 the other way, both
            // passing every hall centre from 0 to 480.
            float z = -20 - 10 * i;
            Node(path, "p0", i == 0 ? -60 : 520, 0, z);
            Node(path, "p1", i == 0 ? 520 : -60, 0, z);
        }

        Transform unlockPos = Node(idle, "areaUnlockPos");
        // Pos h is (40h, 40, -20), the camera's starting height and depth over hall h; pos0 is
        // exactly the camera's start.
        for (int h = 0; h < HallCount; h++) Node(unlockPos, "pos" + h, 40 * h, 40, -20);

        // The play scene: the candidates' dots lie inside BrushBound, centred on the origin.
        Transform brushCanvas = Node(play, "BrushCanvas");
        Add<Image>(brushCanvas, "mask", false);
        Node(brushCanvas, "scan2Tip", active: false);
        Transform dianliang = Node(brushCanvas, "dianliang", active: false);
        Add<Image>(dianliang, "fill");
        Label(dianliang, "remain");
        Node(dianliang, "tip", active: false);
        foreach (string name in new[] { "ReSelect", "Locking" }) Label(Btn(brushCanvas, name, false).transform, "Text", name == "ReSelect" ? "重选" : "锁定");
        Transform scanGuide = Node(brushCanvas, "guide", active: false);
        Node(scanGuide, "left", -200);
        Node(scanGuide, "right", 200);
        Node(scanGuide, "finger");
        Transform progress = Node(brushCanvas, "progress", active: false);
        Add<Image>(progress, "fill");
        Label(progress, "text");
        Transform settle = Node(Node(brushCanvas, "SettlePop", active: false), "content");
        Btn(settle, "backBtn");
        Add<Image>(Node(settle, "mask"), "target");
        Label(settle, "rate");
        Label(Node(settle, "reward"), "text");
        Label(Btn(settle, "sale").transform, "price");
        Label(settle, "name");
        Stars(Node(Node(settle, "star"), "star"), 8);
        Btn(settle, "claim");
        Transform playGuide = Node(brushCanvas, "Guide");
        Add<Image>(playGuide, "mask", false);
        Btn(playGuide, "skipBtn", false);
        Node(playGuide, "tip", active: false);
        Transform playBofu = Node(playGuide, "bofu", active: false);
        Label(playBofu, "content");
        Node(playBofu, "arrow");

        Transform bound = Node(play, "BrushBound");
        // The bound is a 7.2-unit square centred on the origin.
        Node(bound, "leftUp", -3.6f, 3.6f);
        Node(bound, "rightDown", 3.6f, -3.6f);

        // The brush starts at x -4.6, one unit left of the bound's left edge.
        Transform brush = Node(play, "brush", -4.6f);
        BrushController brushController = brush.gameObject.AddComponent<BrushController>();
        Collider2D[] scanColliders = new Collider2D[2];
        for (int i = 0; i < 2; i++)
        {
            Transform scan = Node(brush, "scan" + (i + 1));
            scan.gameObject.AddComponent<SpriteRenderer>();
            BoxCollider2D box = scan.gameObject.AddComponent<BoxCollider2D>();
            // Each scan bar is 0.4 wide and 7.6 tall, a little taller than the bound's 7.2; as a
            // trigger it reports overlaps without blocking.
            box.size = new Vector2(0.4f, 7.6f);
            box.isTrigger = true;
            scanColliders[i] = box;
            // Only scan1 gets the point sprite.
            if (i == 0) Add<SpriteRenderer>(scan, "point");
        }
        brushController.scan1Collider = scanColliders[0];
        brushController.scan2Collider = scanColliders[1];

        Texture2D white64 = Blank(64, Color.white, "painting64");
        Texture2D white256 = Blank(256, Color.white, "painting256");
        Texture2D[] fakeMarks = { Blank(8, Color.black, "fake0"), Blank(6, Color.black, "fake1") };
        // The large marks are four times the width, 32 and 24 pixels, named fake0_80 and fake1_80.
        Texture2D[] fakeMarks80 = fakeMarks.Select(m => Blank(m.width * 4, Color.black, m.name + "_80")).ToArray();

        Transform circle = Node(null, "circle");
        circle.gameObject.AddComponent<SpriteRenderer>();
        // Circle is a root-level template shared by every candidate's ImageToPixel.
        Prefab(circle);

        Transform imageParent = Node(play, "imageParent");
        // Five candidates are built the same way under imageParent.
        for (int i = 0; i < 5; i++)
        {
            Transform candidate = Node(imageParent, "image" + i);
            ImageToPixel toPixel = candidate.gameObject.AddComponent<ImageToPixel>();
            toPixel.circle = circle.gameObject;
            FakeGenerate fake = candidate.gameObject.AddComponent<FakeGenerate>();
            fake.fakeCellArr = fakeMarks;
            fake.fakeCell80Arr = fakeMarks80;
            candidate.gameObject.AddComponent<SpriteRenderer>();
            Add<SpriteRenderer>(candidate, "tempFake");
            Transform frameMask = Node(candidate, "FrameMask");
            frameMask.localScale = new Vector3(25, 25, 1);
            frameMask.gameObject.AddComponent<SpriteMask>();
            Transform downSide = Node(frameMask, "down");
            downSide.gameObject.AddComponent<DownSideTrigger>();
            downSide.gameObject.AddComponent<SpriteRenderer>();
            downSide.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.28f, 0.28f, 0.04f);
            Add<SpriteRenderer>(downSide, "up");
            Transform photoFrame = Node(downSide, "PhotoFrame");
            // With FrameMask at 25 and PhotoFrame at 0.04, PhotoFrame ends at scale 1 relative to
            // the candidate; likewise the 0.28 down box spans 7 units, close to the bound's 7.2.
            photoFrame.localScale = new Vector3(0.04f, 0.04f, 1);
            Node(photoFrame, "frame");
            Add<SpriteRenderer>(photoFrame, "light", false);
        }
        Add<SpriteRenderer>(play, "fadeSprite", false);

        // Prefabs, kept out of the scene.
        foreach (string name in new[] { "tip", "tipLong" })
        {
            Transform tip = Node(null, name);
            tip.gameObject.AddComponent<Text>();
            // Each tip template is registered under its own name in Resources.registry.
            Resources.registry[name] = Prefab(tip);
        }
        Transform incomeTip = Node(null, "incomeTip");
        incomeTip.gameObject.AddComponent<TextMesh>();
        Resources.registry["incomeTip"] = Prefab(incomeTip);

        Transform shopCell = Node(null, "shopCell");
        Label(shopCell, "content");
        Add<Image>(shopCell, "image");
        Label(shopCell, "name");
        Transform lockTrans = Node(shopCell, "lock");
        Label(lockTrans, "name");
        Label(lockTrans, "content");
        Label(Btn(shopCell, "btn").transform, "price");
        Prefab(shopCell);

        Transform packageCell = Node(null, "packageCell");
        Add<Image>(Node(packageCell, "mask"), "target");
        Label(packageCell, "name");
        Btn(packageCell, "infoMask");
        Node(packageCell, "displaying");
        Stars(Node(Node(packageCell, "star"), "star"), 8);
        Prefab(packageCell);

        Transform flyGold = Node(null, "flyGold");
        flyGold.gameObject.AddComponent<Image>();
        Transform goldTipUi = Node(null, "goldTip");
        goldTipUi.gameObject.AddComponent<Text>();

        Transform paintingStar = Node(null, "paintingStar");
        // Bg k holds k+1 stars, so bg0 has one and bg7 has eight; all start switched off.
        for (int k = 0; k < 8; k++) Stars(Node(Node(paintingStar, "bg" + k, active: false), "star"), k + 1);
        Transform gold = Node(null, "gold");
        // A second root named goldTip, distinct from the UI one above: this one, with nested
        // TextMeshes, goes to PaintingManager, the Text one to MoneyManager.
        Transform goldTip = Node(null, "goldTip");
        Add<TextMesh>(Add<TextMesh>(goldTip, "text").transform, "text");
        Transform claimCube = Node(null, "claimCube", 0, -2.4f, -3);
        claimCube.gameObject.AddComponent<ClaimCube>();
        BoxCollider claimBox = claimCube.gameObject.AddComponent<BoxCollider>();
        claimBox.size = new Vector3(2, 2, 2);
        claimBox.isTrigger = true;

        Transform[] customers = new Transform[2];
        for (int i = 0; i < customers.Length; i++)
        {
            customers[i] = Node(null, "customer" + i);
            customers[i].gameObject.AddComponent<CustomerAi>().moveSpeed = 4;
            customers[i].gameObject.AddComponent<Animator>();
        }
        Transform emote = Node(null, "biaoqing");
        Add<SpriteRenderer>(Node(emote, "scale"), "content");
        Transform audioSource = Node(null, "audioSource");
        audioSource.gameObject.AddComponent<AudioSource>();
        // All of these become templates in one pass, with the customers appended after the rest.
        foreach (Transform prefab in new[] { flyGold, goldTipUi, paintingStar, gold, goldTip, claimCube, emote, audioSource }.Concat(customers)) Prefab(prefab);

        // The managers and their serialized fields.
        MainManager main = manager.AddComponent<MainManager>();
        main.idleScene = idle.gameObject;
        main.playScene = play.gameObject;
        GameData data = manager.AddComponent<GameData>();
        data.Config = ScriptableObject.CreateInstance<Config>();
        // The shop table is read as raw bytes while the scene is built; File.ReadAllBytes throws
        // if data/ShopData.xlsx is missing, so the scene does not finish building.
        data.Config.ShopData = File.ReadAllBytes(DataPath("ShopData.xlsx"));
        MoneyManager money = manager.AddComponent<MoneyManager>();
        money.flyGold = flyGold.gameObject;
        money.goldTip = goldTipUi.gameObject;
        manager.AddComponent<TimeManager>();
        AudioManager audio = manager.AddComponent<AudioManager>();
        audio.audioSource = audioSource.gameObject;
        // Six background clips, bgm1 to bgm6.
        audio.bgm = Enumerable.Range(1, 6).Select(i => new AudioClip { name = "bgm" + i }).ToArray();
        audio.click = new AudioClip { name = "click" };
        audio.upgrade = new AudioClip { name = "upgrade" };
        audio.passPop = new AudioClip { name = "passPop" };
        audio.slice = new AudioClip { name = "slice" };
        PaintingManager paintings = manager.AddComponent<PaintingManager>();
        paintings.emptyTexture = Blank(4, Color.clear, "empty");
        paintings.lockTexture = Blank(4, Color.black, "lock");
        // Each set holds 90 sprites, all on the one blank texture.
        paintings.painting64 = Arts(white64, "painting64", 90);
        paintings.painting256 = Arts(white256, "painting256", 90);
        paintings.fake64 = Arts(white64, "fake64", 90);
        paintings.fake256 = Arts(white256, "fake256", 90);
        paintings.frameTrans = frameTrans;
        paintings.gold = gold.gameObject;
        paintings.goldTip = goldTip.gameObject;
        paintings.claimCube = claimCube;
        paintings.starParent = paintingStar;
        ShopManager shops = manager.AddComponent<ShopManager>();
        Texture2D shopArt = Blank(4, Color.white, "shop");
        shops.shopImage = Arts(shopArt, "shop", 7);
        shops.shopContentImage = Arts(shopArt, "shopContent", 7);
        shops.shopCell = shopCell.gameObject;
        manager.AddComponent<PackageManager>().packageCell = packageCell.gameObject;
        // Unlock positions pos0 to pos12 in child order, one per hall.
        manager.AddComponent<DoorManager>().areaUnlockPos = Enumerable.Range(0, HallCount).Select(unlockPos.GetChild).ToArray();
        CustomerManager customerManager = manager.AddComponent<CustomerManager>();
        customerManager.customers = customers;
        customerManager.biaoqingGos = emote.gameObject;
        customerManager.biaoqings = Arts(shopArt, "biaoqing", 3);
        CarManager carManager = manager.AddComponent<CarManager>();
        // Cars are taken in child order, car0 then car1.
        carManager.cars = Enumerable.Range(0, cars.childCount).Select(cars.GetChild).ToArray();
        carManager.pathParent = carPath;
        manager.AddComponent<GuideManager>();
        manager.AddComponent<OfflineManager>();
        manager.AddComponent<ImageToPixelManager>();
        manager.AddComponent<ProgressManager>();
        manager.AddComponent<UpgradeManager>();
        manager.AddComponent<RobotManager>();
        manager.AddComponent<UIPenetrate>();
        manager.AddComponent<TTADManager>();
        manager.AddComponent<EventSystem>();
        GameAdaptation2D adaptation = manager.AddComponent<GameAdaptation2D>();
        adaptation.uis = new[] { top, down };
        adaptation.cameras = new[] { camera };
    }

    static void Xiliang()
    {
        // The guide layer is added on top of a full Gallery build.
        Gallery();
        Xiliang xiliang = new GameObject("Xiliang").AddComponent<Xiliang>();
        Transform[] guides = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // Only guide1 starts active; each guide's content text is numbered with its step, 第1步
            // to 第4步.
            guides[i] = Node(xiliang.transform, "guide" + (i + 1), active: i == 0);
            Label(guides[i], "content", "第" + (i + 1) + "步：把画挂到画框里，画廊就会开始赚钱。");
        }
        xiliang.guide1 = guides[0];
        xiliang.guide2 = guides[1];
        xiliang.guide3 = guides[2];
        xiliang.guide4 = guides[3];
        UnityEngine.Events.UnityAction[] shows = { xiliang.Show1, xiliang.Show2, xiliang.Show3, xiliang.Show4 };
        for (int i = 0; i < 4; i++)
        {
            // Button showN calls ShowN; the listener is read from the array at once, so each
            // button keeps its own method.
            Btn(xiliang.transform, "show" + (i + 1)).onClick.AddListener(shows[i]);
        }
    }

    static void Wheel()
    {
        GameObject wheel = new GameObject("Wheel");
        wheel.AddComponent<Rigidbody>();
        ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 20;
        // The blur renderer sits on a child, not on the wheel itself.
        controller.motionVectorRenderer = Add<MeshRenderer>(wheel.transform, "blur");
    }
}
