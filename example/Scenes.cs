/*
 * Builds in code the objects that the game scripts expect to find. Item prefabs are registered
 * with Engine.Prefab under "Items/<type>", and three scenes are registered by name. GameScene
 * loads every prefab again by that same path to fill the storage. Go, Ui, Txt, Btn and Label
 * create GameObjects with a reset local transform. Body makes the skeleton every item shares, and
 * ItemPrefab specializes it per ItemType. Each scene builder then assigns the fields of the
 * manager components to the objects it creates, and attaches button actions as persistent
 * listeners.
 */
using System.Collections.Generic;
using BelneVik.CurvedLine;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Builds the item prefabs and the three scenes in code, the way the Unity scenes hold them.
public static class Scenes
{
    public static void Register()
    {
        // The loop runs from ButtonX up to, but not including, LogicHole, so the ItemType order
        // decides which types get a prefab. Each lambda captures its own copy id; capturing the
        // shared loop variable t would make every builder see the value t has after the loop.
        for (var t = ItemType.ButtonX; t < ItemType.LogicHole; t++) { var id = t; Engine.Prefab("Items/" + id, () => ItemPrefab(id)); }
        Engine.RegisterScene("SelectLevel", SelectLevel);
        // Both game scenes come from one builder; the flag only adds LevelModeControl.
        Engine.RegisterScene("CreateModeScene", () => GameScene(false));
        Engine.RegisterScene("LevelModeScene", () => GameScene(true));
    }

    // ---------- helpers ----------
    static GameObject Go(string name, Transform parent, Vector3 local, int layer = 0, string tag = null)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent);
        // The position is set after parenting, so it is relative to the parent. Rotation and scale
        // are reset so that each child starts from identity.
        g.transform.localPosition = local;
        g.transform.localRotation = Quaternion.identity;
        g.transform.localScale = Vector3.one;
        g.layer = layer;
        // The tag is only set when given, so other objects keep the default.
        if (tag != null) g.tag = tag;
        return g;
    }

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// Each call makes a separate material that only has a name.
    /// </summary>
    static Material Mat(string name) => new Material { name = name };
    static MeshRenderer Mesh(string name, Transform parent, Vector3 local)
    {
        var r = Go(name, parent, local).AddComponent<MeshRenderer>();
        r.material = Mat(name);
        return r;
    }

    // world-space text (on items and tiles)
    static Text Label(string name, Transform parent, Vector3 local, string s = "")
    {
        var t = Go(name, parent, local).AddComponent<Text>();
        t.text = s;
        return t;
    }

    // screen-space UI: the rect is centred at (x, y) pixels
    static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, bool active = true)
    {
        var g = Go(name, parent, Vector3.zero);
        // Ui sets the world position, not the local one, so x and y are screen pixels whatever the
        // parent. This is why children repeat their parent's coordinates.
        g.transform.position = V(x, y, 0);
        g.AddComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        // Activity is set last, and callers still add children to inactive panels afterwards.
        g.SetActive(active);
        return g;
    }

    static Text Txt(string name, Transform parent, float x, float y, string s = "", float w = 200, float h = 30)
    {
        var t = Ui(name, parent, x, y, w, h).AddComponent<Text>();
        t.text = s;
        return t;
    }

    static Button Btn(string name, Transform parent, float x, float y, UnityAction call = null, string label = null, float w = 120, float h = 40)
    {
        var g = Ui(name, parent, x, y, w, h);
        g.AddComponent<Image>();
        var b = g.AddComponent<Button>();
        // Without a call the button has no listener here, so callers that pass null leave the
        // action to other code.
        if (call != null) b.onClick.AddPersistentListener(call);
        // The label is centred on the button and excluded from raycasts, so clicks on the text
        // reach the button.
        if (label != null) Txt("Text", g.transform, x, y, label, w, h).raycastTarget = false;
        return b;
    }

    static Transform Tr(GameObject g) => g.transform;
    static Transform Tr(Component c) => c.transform;

    // ---------- item prefabs ----------
    static readonly Vector3 Edge = V(0.3f, 0.4f, -0.3f);

    // The item body: component, collider, "model", the delayer's signal text, its template line (inputs) or connector (outputs).
    // With a parent it is a hole of a logic operation or delayer: layer 10, collider raised above the body.
    static T Body<T>(ItemType id, Transform parent = null, string name = null, float x = 0) where T : ItemBase
    {
        bool hole = parent != null;
        // Top-level items use layer 9 and the "Item" tag; holes use layer 10 and no tag.
        var g = Go(name ?? id.ToString(), parent, V(x, 0, 0), hole ? 10 : 9, hole ? null : "Item");
        var it = g.AddComponent<T>();
        it.id = id;
        it.showModel = Tr(Mesh("model", Tr(g), V(0, 0.25f, 0)));
        if (it is Delayer) it.signalText = Label("signal", Tr(g), V(0, 0.6f, 0.3f), "0");
        if (id == ItemType.Ball)
        {
            var s = g.AddComponent<SphereCollider>();
            s.radius = 0.3f; s.center = V(0, 0.3f, 0);
            g.AddComponent<Rigidbody>();
        }
        else
        {
            var b = g.AddComponent<BoxCollider>();
            // The body collider spans y 0 to 0.5. A hole's flat collider (center 0.65, height 0.2)
            // spans 0.55 to 0.75, just above the body top.
            b.size = hole ? V(0.8f, 0.2f, 0.8f) : V(0.8f, 0.5f, 0.8f);
            b.center = hole ? V(0, 0.65f, 0) : V(0, 0.25f, 0);
        }
        // Every input item starts with one template line in LineOutput.
        if (it is ItemInput input) input.LineOutput = new List<Line> { TemplateLine(input) };
        if (it is ItemOutput output)
        {
            output.LineInput = new List<Line>();
            // A hole's connector sits above its raised collider; a body's connector sits at the
            // corner mirrored from Edge.
            output.connector = Tr(Mesh("connector", Tr(g), hole ? V(0, 0.75f, 0) : V(-0.3f, 0.4f, 0.3f)));
        }
        return it;
    }

    // Paths [p0, p1, p2, endSphere]; endSphere under curveEnd, p2 under endSphere; "Canvas/Button"; the disabled "collider".
    static Line TemplateLine(ItemInput item)
    {
        var g = Go("Line", Tr(item), Vector3.zero);
        var line = g.AddComponent<Line>();
        // The curve follows p0, p1, p2 and the end sphere. p0 and p1 are direct children of the
        // line, while p2 hangs under the sphere under curveEnd. Moving curveEnd therefore drags
        // only the tail of the curve, which leaves and reaches the edge vertically, 0.2 above each
        // end.
        var curve = g.AddComponent<CurvedLine3D>();
        curve.material = Mat("line");
        var p0 = Go("p0", Tr(g), Edge);
        var p1 = Go("p1", Tr(g), Edge + V(0, 0.2f, 0));
        var curveEnd = Go("curveEnd", Tr(g), Vector3.zero);
        var sphere = Go("endSphere", Tr(curveEnd), Edge, 0, "LinePoint");
        sphere.AddComponent<SphereCollider>().radius = 0.15f;
        sphere.AddComponent<MeshRenderer>().material = Mat("endSphere");
        var p2 = Go("p2", Tr(sphere), V(0, 0.2f, 0));
        curve.paths = new[] { Tr(p0), Tr(p1), Tr(p2), Tr(sphere) };
        var canvas = Go("Canvas", Tr(g), Edge);
        canvas.AddComponent<Canvas>();
        Go("Button", Tr(canvas), Vector3.zero).AddComponent<Button>();
        // The canvas with its button starts hidden.
        canvas.SetActive(false);
        var col = Go("collider", Tr(g), Vector3.zero, 0, "Line").AddComponent<CapsuleCollider>();
        // Direction 0 is the X axis for a CapsuleCollider. The collider starts disabled.
        col.direction = 0;
        col.enabled = false;
        line.start = item;
        line.curveEnd = Tr(curveEnd);
        line.endSphere = Tr(sphere);
        line.m_collider = col;
        line.lockMat = Mat("lock");
        line.endSphereLockMat = Mat("endSphereLock");
        return line;
    }

    static GameObject ItemPrefab(ItemType id)
    {
        switch (id)
        {
            case ItemType.ButtonX: return Body<ButtonX>(id).gameObject;
            case ItemType.ButtonO: return Body<ButtonO>(id).gameObject;
            case ItemType.JoystickX: case ItemType.JoystickY:
                var joy = Body<Joystick>(id);
                joy.joyDirection = id == ItemType.JoystickX ? Joystick.JoyDirection.x : Joystick.JoyDirection.y;
                return joy.gameObject;
            case ItemType.GyroX: case ItemType.GyroY: case ItemType.GyroZ:
                var gyro = Body<Gyro>(id);
                // The cast uses the offset from GyroX, so GyroX, GyroY and GyroZ become
                // GyroDirection values 0, 1 and 2. The three ItemType values must therefore stay
                // consecutive.
                gyro.gyroDirection = (Gyro.GyroDirection)(id - ItemType.GyroX);
                return gyro.gameObject;
            case ItemType.Constant:
                var c = Body<ConstantStage>(id);
                c.constantValueTxt = Label("value", Tr(c), V(0, 0.6f, 0), "1");
                return c.gameObject;
            case ItemType.DelayerConnect: case ItemType.DelayerDisconnect:
                var d = Body<Delayer>(id);
                // The delayer is two tiles wide. Its collider is 1.8 wide and centred at -0.5, so
                // it spans x -1.4 to 0.4 and covers the hole at -1 as well as the body at 0.
                d.size = new Vector2Int(2, 1); d.border = new Vector2Int(1, 10);
                var db = d.GetComponent<BoxCollider>(); db.size = V(1.8f, 0.5f, 0.8f); db.center = V(-0.5f, 0.25f, 0);
                d.delayType = id == ItemType.DelayerConnect ? Delayer.DelayType.connect : Delayer.DelayType.disconnect;
                // The input hole is a child at local x -1 with a back reference to its delayer.
                d.delayerHole = Body<DelayerInputHole>(ItemType.DelayerInputHole, Tr(d), "DelayerInputHole", -1);
                d.delayerHole.delayer = d;
                d.delayTimeText = Label("delayTime", Tr(d), V(0, 0.6f, 0), "3");
                d.outputValueText = Label("outputValue", Tr(d), V(0, 0.6f, -0.3f), "0");
                d.baseboard = Tr(Mesh("baseboard", Tr(d), Vector3.zero));
                d.sandclockUp = Tr(Mesh("sandclockUp", Tr(d), V(0, 0.35f, 0)));
                d.sandclockDown = Tr(Mesh("sandclockDown", Tr(d), V(0, 0.15f, 0)));
                d.timeEdge = Tr(Mesh("timeEdge", Tr(d), V(0, 0.05f, 0)));
                return d.gameObject;
            case ItemType.MotorL: case ItemType.MotorR:
                var m = Body<Motor>(id);
                m.motorDirection = id == ItemType.MotorL ? Motor.MotorDirection.L : Motor.MotorDirection.R;
                return m.gameObject;
            case ItemType.Note:
                var n = Body<Note>(id);
                n.gameObject.AddComponent<AudioSource>();
                // The seven clips are registered as assets "Notes/<name>", and each noteID equals
                // its index, from Do = 0 to Si = 6.
                string[] names = { "Do", "Re", "Mi", "Fa", "Sol", "La", "Si" };
                n.myNote = new List<Note.MyNote>();
                for (int i = 0; i < names.Length; i++)
                {
                    var clip = new AudioClip { name = names[i] };
                    Engine.RegisterAsset("Notes/" + names[i], clip);
                    n.myNote.Add(new Note.MyNote { noteID = i, noteName = names[i], noteClip = clip });
                }
                n.menuBtn = Go("menuBtn", Tr(n), V(0, 0.5f, -0.4f)).AddComponent<Button>();
                n.noteText = Label("noteText", Tr(n), V(0, 0.6f, 0), "Do");
                return n.gameObject;
            case ItemType.Car:
                var car = Body<Car>(id);
                car.gameObject.AddComponent<Rigidbody>();
                return car.gameObject;
            case ItemType.SettleCounter: return SettleCounterPrefab();
            case ItemType.Hole:
                var h = Body<Hole>(id);
                // A trigger collider reports overlaps instead of blocking.
                h.GetComponent<BoxCollider>().isTrigger = true;
                return h.gameObject;
            case ItemType.Ball: return Body<Ball>(id).gameObject;
            // Every id not listed above lands here. chooseType is the offset from Add, so the
            // operation types must follow ItemType from Add in the same order.
            default: // the eight logic operations
                var op = Body<LogicOperation>(id);
                // Three tiles wide. The 2.8 collider spans x -1.4 to 1.4, covering both holes at
                // -1 and +1.
                op.size = new Vector2Int(3, 1); op.border = new Vector2Int(1, 9);
                op.GetComponent<BoxCollider>().size = V(2.8f, 0.5f, 0.8f);
                op.chooseType = (LogicOperation.OperationType)(id - ItemType.Add);
                op.inputOne = Body<LogicHole>(ItemType.LogicHole, Tr(op), "inputOne", -1);
                op.inputTwo = Body<LogicHole>(ItemType.LogicHole, Tr(op), "inputTwo", 1);
                op.inputOne.m_logic = op.inputTwo.m_logic = op;
                // pointSite has the opposite sign to the hole's x: the hole at -1 gets 1 and the
                // hole at +1 gets -1.
                op.inputOne.pointSite = 1; op.inputTwo.pointSite = -1;
                return op.gameObject;
        }
    }

    static GameObject SettleCounterPrefab()
    {
        var s = Body<SettleCounter>(ItemType.SettleCounter);
        s.showInputValue = Label("inputValue", Tr(s), V(0, 0.6f, -0.3f), "0");
        string[] names = { "Rocket", "Godzilla", "Volcano", "Donky", "Laser", "Flower" };
        var styles = new Transform[6];
        var texts = new Text[6];
        // Six style children are made in the order of names, and the fields below are assigned by
        // those same indices, so index 4 is the laser.
        for (int i = 0; i < 6; i++)
        {
            var g = Go("style" + names[i], Tr(s), V(0, 0.3f, 0));
            g.AddComponent<Animator>();
            styles[i] = Tr(g);
            texts[i] = Label("value", Tr(g), V(0, 0.3f, 0), "0");
        }
        s.styleRocket = styles[0]; s.styleGodzilla = styles[1]; s.styleVolcano = styles[2];
        s.styleDonky = styles[3]; s.styleLaser = styles[4]; s.styleFlower = styles[5];
        s.rocketValueTxt = texts[0]; s.godzillaValueTxt = texts[1]; s.volcanoValueTxt = texts[2];
        s.donkyValueTxt = texts[3]; s.laserValueTxt = texts[4]; s.flowerValueTxt = texts[5];
        // The laser parts hang under the laser style. The line and the fire start hidden, and
        // laserEnd sits 3 units to the left.
        var laser = Go("laser", styles[4], Vector3.zero);
        var line = Go("laserLine", Tr(laser), V(0, 0.2f, 0));
        s.laserLine = line.AddComponent<LineRenderer>();
        line.SetActive(false);
        var fire = Go("laserFire", styles[4], Vector3.zero);
        fire.SetActive(false);
        s.laserFire = Tr(fire);
        s.laserEnd = Tr(Go("laserEnd", styles[4], V(-3, 0, 0)));
        return s.gameObject;
    }

    // ---------- the game scene (CreateModeScene, LevelModeScene) ----------
    static void GameScene(bool levelMode)
    {
        // The game manager first, so that its Start (InitBoard, LoadLevel) runs before the items' Start.
        var gm = Go("GameManager", null, Vector3.zero);
        var pgm = gm.AddComponent<ParkGameManager>();
        var bm = gm.AddComponent<BoardManager>();
        var im = gm.AddComponent<InputManager>();
        var hm = gm.AddComponent<HardwareManager>();
        gm.AddComponent<CoroutineManager>();
        // LevelModeControl is only added in level mode.
        if (levelMode) gm.AddComponent<LevelModeControl>();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        var cam = Go("MainCamera", null, V(5, 20, 5), 0, "MainCamera");
        // A rotation of 90 about X points the camera straight down. Orthographic size 7 shows 14
        // world units of height.
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        var camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 7;
        cam.AddComponent<CinemachineBrain>();
        // The virtual camera under the pivot has the same pose and lens as the main camera, and
        // the brain on the main camera follows it, so moving the pivot moves the view.
        var pivot = Go("CameraPivot", null, V(5, 20, 5));
        pivot.AddComponent<BelneVik.CurvedLine.CameraMove>();
        var vcam = Go("VirtualCamera", Tr(pivot), Vector3.zero);
        vcam.transform.localRotation = Quaternion.Euler(90, 0, 0);
        vcam.AddComponent<CinemachineVirtualCamera>().m_Lens.OrthographicSize = 7;

        // Board: tiles stand at world (x, 0, y); floor below and around board and storage.
        var board = Go("Board", null, Vector3.zero);
        var tiles = Go("Tiles", Tr(board), V(5, 0, 5));
        // The 90-degree rotation maps the tiles' local z to world down and the 0.01 scale makes
        // local units hundredths. The collider's 100 x 100 x 10 with centre z 5 becomes a 1 x 1 x
        // 0.1 slab from y -0.1 up to 0.
        tiles.transform.localRotation = Quaternion.Euler(90, 0, 0);
        tiles.transform.localScale = Vector3.one * 0.01f;
        // The single Tile on layer 8 is handed to BoardManager below.
        var tile = Go("Tile", Tr(tiles), Vector3.zero, 8);
        var gameTile = tile.AddComponent<GameTile>();
        var tb = tile.AddComponent<BoxCollider>();
        tb.size = V(100, 100, 10); tb.center = V(0, 0, 5); // world: 1 x 0.1 x 1, top at y = 0
        Label("Text", Tr(tile), Vector3.zero);
        var floor = Go("Floor", Tr(board), V(7, -0.7f, 5), 8);
        // The floor spans x -13 to 27 and z -10 to 20, with its top at y -0.2.
        floor.AddComponent<BoxCollider>().size = V(40, 1, 30);
        var boardItems = Go("Items", Tr(board), Vector3.zero);
        var storage = Go("Storage", Tr(board), V(14, 0, 5));

        // Storage: logic operations at x 13 (they span 12..14), singles at x 15 and 16, delayers on the last row.
        int single = 0, row = 0;
        for (var t = ItemType.ButtonX; t < ItemType.LogicHole; t++)
        {
            var clone = Object.Instantiate(Resources.Load<GameObject>("Items/" + t), Tr(storage));
            Vector3 pos;
            // Logic operations take rows z 9.6, 8.4, 7.2 and so on. Singles alternate x 15 and 16
            // and move down a row every second one: single 0 goes to (15, 9.6), 1 to (16, 9.6) and
            // 2 to (15, 8.4). The Add..LessThan range relies on ItemType order.
            if (t >= ItemType.Add && t <= ItemType.LessThan) pos = V(13, 0, 9.6f - 1.2f * row++);
            else if (t == ItemType.DelayerConnect || t == ItemType.DelayerDisconnect) pos = V(t == ItemType.DelayerConnect ? 14 : 16, 0, 0);
            else { pos = V(15 + single % 2, 0, 9.6f - 1.2f * (single / 2)); single++; }
            // Clones are parented to storage first, then placed by world position.
            clone.transform.position = pos;
        }

        bm.tile = gameTile;
        bm.boardItemFather = Tr(boardItems);
        bm.storageItemFather = Tr(storage);
        // The camera drag limit is given as four values of -3 or 3.
        im.cameraDragLimit = new float[] { -3, 3, -3, 3 };
        // The hardware lists start empty.
        hm.m_btnX = new List<ButtonX>(); hm.m_btnO = new List<ButtonO>();
        hm.m_joystick = new List<Joystick>(); hm.m_gyro = new List<Gyro>();
        var imCanvas = Go("Canvas", Tr(gm), Vector3.zero);
        imCanvas.AddComponent<Canvas>();
        imCanvas.AddComponent<GraphicRaycaster>();
        Ui("Logo", Tr(imCanvas), 1900, 20, 30, 30).AddComponent<Image>();

        // UI
        var ui = Go("UICanvas", null, Vector3.zero);
        pgm.UICanvas = ui.AddComponent<Canvas>();
        ui.AddComponent<CanvasScaler>();
        // The zero-height panel only groups the top-bar controls placed at y 1040.
        var editor = Ui("EditorPanel", Tr(ui), 960, 1040, 1920, 0);
        pgm.editorStatePanel = Tr(editor);
        pgm.runBtn = Btn("Run", Tr(editor), 1840, 1040, pgm.StartRunMode, "Run");
        Btn("Save", Tr(editor), 1700, 1040, pgm.SaveLevel, "Save");
        Btn("Back", Tr(editor), 70, 1040, pgm.Back, "Back");
        pgm.levelName = Txt("Title", Tr(editor), 300, 1040);
        // The play panel starts hidden; the editor panel is the one shown.
        var play = Ui("PlayPanel", Tr(ui), 960, 1040, 1920, 0, false);
        pgm.playStatePanel = Tr(play);
        pgm.stopBtn = Btn("Stop", Tr(play), 1840, 1040, pgm.StopRunMode, "Stop");
        pgm.floatTips = Txt("FloatTips", Tr(ui), 960, 40, "", 400);
        // A full-screen mask that starts hidden and has no listener here.
        pgm.closeLineMaskBtn = Btn("CloseLineMask", Tr(ui), 960, 540, null, null, 1920, 1080);
        pgm.closeLineMaskBtn.gameObject.SetActive(false);
        pgm.cantWireMat = Mat("cantWire");

        var info = Ui("ItemInfoCanvas", Tr(ui), 960, 540, 1920, 1080, false);
        pgm.ItemInfoCanvas = Tr(info);
        // The full-screen mask behind the item menus; its listener is attached at the end of the
        // method.
        var mask = Btn("Mask", Tr(info), 960, 540, null, null, 1920, 1080);
        pgm.closeMenuMaskBtn = mask;
        pgm.ItemInfoName = Txt("ItemInfoName", Tr(info), 960, 900, "", 600);
        pgm.ItemInfoContent = Txt("ItemInfoContent", Tr(info), 960, 840, "", 900, 60);
        var menus = Ui("Menus", Tr(info), 960, 500, 1200, 600);
        // Checks returns an inactive panel, and noteMenu keeps it hidden.
        pgm.noteMenu = Checks("noteMenu", Tr(menus), 7, "note");
        var constant = Ui("constantMenu", Tr(menus), 960, 500, 600, 300, false);
        // The constant menu has a sign toggle and counters for tens and ones.
        Sign(Tr(constant), 760, 500); Counter("tens", Tr(constant), 960, 500); Counter("ones", Tr(constant), 1100, 500);
        pgm.constantMenu = Tr(constant);
        var delayer = Ui("delayerMenu", Tr(menus), 960, 500, 600, 300, false);
        Counter("seconds", Tr(delayer), 900, 500); Counter("tenths", Tr(delayer), 1040, 500);
        pgm.delayerMenu = Tr(delayer);
        var settle = Ui("settleCounterMenu", Tr(menus), 960, 500, 1000, 600, false);
        var numbers = Ui("numbersPanel", Tr(settle), 960, 600, 800, 300);
        Sign(Tr(numbers), 700, 600);
        // Three digit counters at x 860, 1000 and 1140.
        for (int i = 0; i < 3; i++) Counter("digit" + i, Tr(numbers), 860 + 140 * i, 600);
        // These panels are turned active inside their still-inactive menus, unlike noteMenu.
        Checks("stylesPanel", Tr(settle), 6, "style").gameObject.SetActive(true);
        pgm.settleCounterMenu = Tr(settle);
        var car = Ui("carMenu", Tr(menus), 960, 500, 600, 200, false);
        Checks("directions", Tr(car), 4, "direction").gameObject.SetActive(true);
        pgm.carMenu = Tr(car);

        var tips = Txt("LevelModeDisableTips", Tr(ui), 960, 120, "Editing is off in level mode", 600).gameObject;
        tips.SetActive(false);
        pgm.levelModeDisableTips = tips;
        var limit = Ui("LimitExceededTips", Tr(ui), 960, 540, 700, 300, false);
        pgm.LimitExceededTipsObj = limit;
        pgm.LimitExceededTipsText = Txt("Text", Tr(limit), 960, 580, "", 600, 100);
        pgm.LimitExceededTipsBtn = Btn("Ok", Tr(limit), 960, 440, null, "OK");

        var closable = new[] { pgm.noteMenu, pgm.constantMenu, pgm.delayerMenu, pgm.settleCounterMenu, pgm.carMenu };
        // Clicking the mask hides the info canvas, each of the five menus and the level-mode tip.
        mask.onClick.AddPersistentListener(() =>
        {
            info.SetActive(false);
            foreach (var menu in closable) menu.gameObject.SetActive(false);
            tips.SetActive(false);
        });
    }

    // A parent (inactive) with n Buttons, each with a "check" child.
    static Transform Checks(string name, Transform parent, int n, string prefix)
    {
        var g = Ui(name, parent, 960, 400, 140 * n, 100, false);
        for (int i = 0; i < n; i++)
        {
            // Buttons are 140 apart and centred on 960. With n = 4 the offsets are -1.5 to 1.5
            // steps, giving x 750, 890, 1030 and 1170.
            var b = Btn(prefix + i, Tr(g), 960 + 140 * (i - (n - 1) / 2f), 400, null, prefix + i, 120, 80);
            // The check mark sits 40 px above its button's centre, at the same x.
            Ui("check", Tr(b), b.transform.position.x, 440, 20, 20).AddComponent<Image>();
        }
        return Tr(g);
    }

    // Toggle with a "Text" child (the sign).
    static void Sign(Transform parent, float x, float y)
    {
        var g = Ui("sign", parent, x, y, 80, 80);
        g.AddComponent<Image>();
        g.AddComponent<Toggle>();
        Txt("Text", Tr(g), x, y, "+", 80, 80);
    }

    // "digit" (child 0 a Text), "plus" and "minus" Buttons.
    static void Counter(string name, Transform parent, float x, float y)
    {
        var g = Ui(name, parent, x, y, 120, 240);
        // The "digit" object's only child is the "value" Text, so child 0 is that Text.
        Txt("value", Tr(Ui("digit", Tr(g), x, y, 80, 80)), x, y, "0", 80, 80);
        Btn("plus", Tr(g), x, y + 90, null, "+", 80, 50);
        Btn("minus", Tr(g), x, y - 90, null, "-", 80, 50);
    }

    // ---------- SelectLevel ----------
    static void SelectLevel()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var cam = Go("MainCamera", null, V(0, 0, -10), 0, "MainCamera");
        cam.AddComponent<Camera>().orthographic = true;

        var canvas = Go("Canvas", null, Vector3.zero);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<GraphicRaycaster>();
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        var lm = Go("LevelManager", null, Vector3.zero).AddComponent<LevelManager>();
        lm.canvas = Tr(canvas);
        var c = Tr(canvas);

        // Level mode: chapters side by side in a horizontal scroll view, titles in a second one.
        var scroll = Ui("LevelScroll", c, 960, 600, 3840, 600);
        lm.scrollRect = scroll.AddComponent<ScrollRect>();
        lm.scrollRect.onValueChanged.AddPersistentListener(lm.OnScrollRect);
        // The 3840-wide content holds two 1920-wide chapters, centred at 960 and 2880.
        var content = Ui("Content", Tr(scroll), 960, 600, 3840, 600);
        var titles = Ui("TitleScroll", c, 960, 950, 1920, 100);
        lm.titleScroll = titles.AddComponent<ScrollRect>();
        lm.chapters = new LevelModeChapter[2];
        for (int ch = 0; ch < 2; ch++)
        {
            var chapter = Ui("Chapter" + (ch + 1), Tr(content), 960 + 1920 * ch, 600, 1600, 500).AddComponent<LevelModeChapter>();
            for (int i = 0; i < 2; i++)
            {
                // Levels sit 175 px either side of the chapter centre: 785 and 1135 in chapter 1,
                // 2705 and 3055 in chapter 2. The labels count 1 to 4 across the chapters.
                float x = 960 + 1920 * ch + 350 * (i - 0.5f);
                var b = Btn("Level" + (i + 1), Tr(chapter), x, 600, null, "Level " + (2 * ch + i + 1), 250, 250);
                Ui("thumb", Tr(b), x, 620, 160, 120).AddComponent<Image>();
                // The lock and done marks start hidden.
                Ui("lock", Tr(b), x, 600, 60, 60, false).AddComponent<Image>();
                Ui("done", Tr(b), x + 80, 680, 40, 40, false).AddComponent<Image>();
            }
            var title = Txt("Title" + (ch + 1), Tr(titles), 960 + 1920 * ch, 950, "Chapter " + (ch + 1), 1920, 100);
            chapter.title = Tr(title);
            chapter.titleTxt = title;
            lm.chapters[ch] = chapter;
        }
        // The two arrows move the chapter by -1 and +1.
        lm.lastChapterBtn = Btn("LastChapter", c, 60, 600, () => lm.SetChapter(-1), "<", 80, 120);
        lm.nextChapterBtn = Btn("NextChapter", c, 1860, 600, () => lm.SetChapter(1), ">", 80, 120);
        Btn("UnlockAll", c, 1800, 1040, lm.UnlockAll, "Unlock all", 200);

        // Create mode: new park, the park list (inactive entry template), the delete dialog.
        var create = Ui("CreateMode", c, 960, 180, 1920, 200);
        lm.addCreateLevelName = Txt("ParkName", Tr(create), 380, 180, "", 300, 60);
        Btn("NewPark", Tr(create), 120, 180, lm.AddPark, "New park", 180, 80);
        var list = Ui("ParkList", Tr(create), 1150, 180, 1400, 160);
        var entry = Btn("ParkTemplate", Tr(list), 600, 180, null, null, 220, 140);
        var cml = entry.gameObject.AddComponent<CreateModeLevel>();
        cml.levelNameText = Txt("Name", Tr(entry), 600, 180, "", 200, 40);
        cml.deleteBtn = Btn("Delete", Tr(entry), 680, 230, null, "x", 40, 40);
        // The park entry is an inactive template handed to LevelManager.
        entry.gameObject.SetActive(false);
        lm.CreateModeItemObj = entry.gameObject;

        // The delete mask and the delete panel both start hidden.
        lm.deleteCreatLevelMask = Btn("DeleteMask", c, 960, 540, null, null, 1920, 1080);
        lm.deleteCreatLevelMask.gameObject.SetActive(false);
        var panel = Ui("DeletePanel", c, 960, 540, 800, 400, false);
        lm.deleteLevelPanel = Tr(panel);
        lm.deleteCreatLevelTitle = Txt("Title", Tr(panel), 960, 640, "", 700, 60);
        lm.deleteCreatLevelName = Txt("Name", Tr(panel), 960, 560, "", 700, 60);
        lm.deleteCreatLevelBtn = Btn("Delete", Tr(panel), 860, 420, null, "Delete");
        lm.backDeleteCreatLevelBtn = Btn("Back", Tr(panel), 1060, 420, null, "Back");

        // Settings and privacy
        lm.settingBtn = Btn("Setting", c, 1600, 1040, null, "Settings", 160);
        lm.showPanel = Btn("ShowPrivacy", c, 1400, 1040, null, "Privacy", 160);
        // The privacy panel starts shown, with its Yes/No buttons and the OK button hidden.
        var privacy = Ui("PrivacyPanel", c, 960, 540, 1200, 900);
        lm.privacyPanel = Tr(privacy);
        Txt("Content", Tr(privacy), 960, 600, "Privacy policy", 1100, 700);
        lm.scrollbar = Ui("Scrollbar", Tr(privacy), 1540, 600, 20, 700).AddComponent<Scrollbar>();
        var first = Ui("FirstButtons", Tr(privacy), 960, 160, 600, 100, false);
        lm.firstPrivacyButtons = Tr(first);
        Btn("Yes", Tr(first), 860, 160, null, "Yes");
        Btn("No", Tr(first), 1060, 160, null, "No");
        lm.OkBtn = Btn("Ok", Tr(privacy), 960, 160, null, "OK");
        lm.OkBtn.gameObject.SetActive(false);
    }
}
