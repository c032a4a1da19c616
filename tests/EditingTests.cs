/*
 * Drives the game scene through Do's text commands and checks the board state. Each test either
 * opens a park written straight into the Parks folder or starts an empty one with NewPark. It then
 * places, drags, wires and taps items by object path. It asserts on tiles, lines, UI text and
 * saved rows. Locked and the rows in the first test use the park format that
 * ConfigManager.LoadLevel reads: id, type, x, y, lines, hole lines, state, lock flags.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game scene, editing: board and load, dragging, wiring, lines, item menus, save, camera, back.
public class EditingTests : GameTest
{
    /// <summary>
    /// Floor is a screen point "x y" that lands off the board: a placed item dropped there is
    /// discarded, and a storage item goes back to its slot.
    /// </summary>
    const string Items = "Board/Items/", Floor = "420 540", Menus = "UICanvas/ItemInfoCanvas/Menus/";
    const string CloseMenu = "click UICanvas/ItemInfoCanvas/Mask", Back = "click UICanvas/EditorPanel/Back";

    // ButtonX (end sphere locked), ButtonO, Constant (a locked line to MotorR, a line into the delayer's hole),
    // MotorL (locked), MotorR, Add, DelayerConnect.
    static readonly string[] Locked = { "1,0,1,1,,,,1", "2,1,1,3,,,,", "3,7,1,7,&5;,7;,1,", "4,18,5,1,,,,1",
        "5,19,5,3,,,,", "6,8,5,5,,,,,,", "7,16,5,9,,,3," };

    /// <summary>
    /// Finds a placed item by the "(Clone)" suffix that Instantiate adds to its name.
    /// </summary>
    static T Item<T>(string kind) where T : ItemBase => Find<T>(Items + kind + "(Clone)");
    /// <summary>
    /// Indexed [x, y] like the tile names, so Tiles[3, 5] is tile "3,5".
    /// </summary>
    static GameTile[,] Tiles => Find<BoardManager>("GameManager").tiles;
    static string Tip => Find<Text>("UICanvas/FloatTips").text;
    static string ParkFile(string name) => Path.Combine(Application.persistentDataPath, "Parks", name + ".txt");
    /// <summary>
    /// Skips LineOutput[0], the template, so the result lists the end items of real lines in
    /// creation order.
    /// </summary>
    static ItemOutput[] Ends(ItemInput item) => item.LineOutput.Skip(1).Select(l => l.end).ToArray();
    /// <summary>
    /// Positions only need to agree within 0.01 units.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);

    /// <summary>
    /// The file is written before Start so that the select screen lists the park. The 20 frames let
    /// the load coroutine finish.
    /// </summary>
    void OpenPark(string name, string[] rows)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ParkFile(name)));
        File.WriteAllLines(ParkFile(name), rows);
        Start();
        Do("click Canvas/CreateMode/ParkList/" + name, "frames 20");
    }

    /// <summary>
    /// A down and an up with no move is a tap, which opens the item's info panel.
    /// </summary>
    void Tap(string kind) => Do("down " + Items + kind + "(Clone)", "up");

    /// <summary>
    /// Later tests rely on this level holding a Constant and a Car.
    /// </summary>
    void OpenFirstLevel() => Do("click Canvas/LevelScroll/Content/Chapter1/Level1", "frames 3");

    [Fact]
    public void ParkLoadsOnTheBoardWithStatesLocksAndLinesAndSavesTheSameRows()
    {
        // Row 1 is a Constant (7) at 1,1: "&4" is a locked line to row 4's MotorL, "-7" a line
        // into row 7's Add at its second input, and its state is -12. Row 7's flags ",1," lock
        // only Add's inputOne.
        string[] rows = { "1,7,1,1,&4;,-7;,-12,", "2,0,1,3,,5;,,1", "3,21,1,7,,,2,", "4,18,3,1,,,,1",
            "5,16,4,3,8;,,2.5,", "6,22,5,7,,,42;4,", "7,8,5,9,6;,,,,1,", "8,20,7,3,,,3," };
        OpenPark("Board", rows);
        // 121 tiles make an 11 by 11 board; the tile named "x,y" stands at world (x, 0, y).
        Assert.Equal(121, Find("Board/Tiles").transform.childCount);
        Assert.Equal("10,4", Find<Text>("Board/Tiles/10,4/Text").text);
        Near(new Vector3(10, 0, 4), Find("Board/Tiles/10,4").transform.position);

        var constant = Item<ConstantStage>("Constant");
        var delayer = Item<Delayer>("DelayerConnect");
        var add = Item<LogicOperation>("Add");
        var motor = Item<Motor>("MotorL");
        Assert.Same(constant, Tiles[1, 1].item);
        Near(new Vector3(1, 0, 1), constant.transform.position);
        Assert.Same(delayer, Tiles[3, 3].item);
        Assert.Same(add, Tiles[6, 9].item);
        // These states were restored after the load's one-frame wait: Note state 3 shows Fa,
        // SettleCounter "42;4" shows the laser style with 42, and Car state 2 sets ForwardID.
        Assert.Equal("-12", constant.constantValueTxt.text);
        Assert.Equal("2.5", delayer.delayTimeText.text);
        Assert.Equal("Fa", Item<Note>("Note").noteText.text);
        Assert.True(Find(Items + "SettleCounter(Clone)/styleLaser").activeSelf);
        Assert.Equal("42", Find<Text>(Items + "SettleCounter(Clone)/styleLaser/value").text);
        Assert.Equal(2, Item<Car>("Car").ForwardID);

        // ButtonX's flag 1 locks its template's end sphere; MotorL's flag paints its connector
        // with cantWireMat.
        Assert.True(Item<ButtonX>("ButtonX").LineOutput[0].isLockEndSphere);
        Assert.Same(Find<ParkGameManager>("GameManager").cantWireMat, motor.connector.GetComponent<MeshRenderer>().material);
        Assert.True(add.inputOne.CantWire);
        Assert.False(add.inputTwo.CantWire);
        // The Constant's lines column is wired before its hole-lines column, so the MotorL comes
        // first and Add.inputTwo second.
        Assert.Equal(new ItemOutput[] { motor, add.inputTwo }, Ends(constant));
        var locked = constant.LineOutput[1];
        Assert.True(locked.isLock && !constant.LineOutput[2].isLock);
        Assert.Same(locked.lockMat, locked.curve.material);
        // ButtonX's hole line "5" targets a Delayer, whose single hole takes it whatever the sign.
        Assert.Equal(new ItemOutput[] { delayer.delayerHole }, Ends(Item<ButtonX>("ButtonX")));
        Assert.Equal(new ItemOutput[] { Item<Note>("Note") }, Ends(delayer));
        Assert.Equal(new ItemOutput[] { Item<SettleCounter>("SettleCounter") }, Ends(add));

        // Deleting the file first makes Save write it anew. Equal rows show that ids, types,
        // positions, states, locks and line order all come back unchanged.
        File.Delete(ParkFile("Board"));
        Do("click UICanvas/EditorPanel/Save");
        Assert.Equal(rows, File.ReadAllLines(ParkFile("Board")));
    }

    [Fact]
    public void DraggedItemsTakeTilesMoveWithTheirLinesAndLeaveOverTheFloor()
    {
        NewPark();
        Place("ButtonX", "3,5");
        var button = Item<ButtonX>("ButtonX");
        Assert.Same(button, Tiles[3, 5].item);
        Near(new Vector3(3, 0, 5), button.transform.position);
        // The placed button leaves storage, and a new ButtonX appears at its slot (15, 0, 9.6).
        Near(new Vector3(15, 0, 9.6f), Find("Board/Storage/ButtonX(Clone)").transform.position);

        Place("MotorL", "7,5");
        var motor = Item<Motor>("MotorL");
        Wire(Items + "ButtonX(Clone)", Items + "MotorL(Clone)");
        // Moving the wired button frees 3,5. After the refresh, the curve starts near the button
        // at 3,7, at (3.3, 0.4, 6.7), and ends at the motor's connector.
        Drag(Items + "ButtonX(Clone)", "Board/Tiles/3,7");
        Do("frames 20");
        Assert.Null(Tiles[3, 5].item);
        Assert.Same(button, Tiles[3, 7].item);
        var points = button.LineOutput[1].curve.points;
        Near(new Vector3(3.3f, 0.4f, 6.7f), points[0]);
        Near(motor.connector.position, points[3]);

        // A storage item dropped off the board returns to its own slot (16, 0, 3.6).
        Drag("Board/Storage/Car(Clone)", Floor);
        Do("frames 20");
        Near(new Vector3(16, 0, 3.6f), Find("Board/Storage/Car(Clone)").transform.position);

        // A placed item dropped off the board is destroyed together with its lines, leaving
        // ButtonX only its template.
        Drag(Items + "MotorL(Clone)", Floor);
        Do("frames 1");
        // Unity's overloaded == reports a destroyed object as null although the reference is not,
        // hence == and not Assert.Null.
        Assert.True(motor == null);
        Assert.Single(button.LineOutput);
        Assert.Null(Engine.Find(Items + "ButtonX(Clone)/Line(Clone)"));

        Place("Hole", "5,5");
        Drag(Items + "Hole(Clone)", Floor);
        Do("frames 1");
        // Discarding a Hole must leave no callback bound to a destroyed object; casting to Object
        // makes != use the destroyed-object check.
        Assert.All(ParkGameManager.Instance.rigidbodyConstraintsCall, call => Assert.True((Object)call.Target != null));
    }

    [Fact]
    public void DragIsRefusedOnATakenTileOutsideTheBorderBesideATakenTileAndForACarInLevelMode()
    {
        NewPark();
        Place("MotorL", "7,5");
        // Refused drops, in order: the taken tile 7,5, tile 0,5 outside Add's border, and 6,5
        // beside the motor. Only the motor stays on the board, and each refused item sits back in
        // storage.
        Place("ButtonO", "7,5");
        Place("Add", "0,5");
        Place("Add", "6,5");
        Assert.Equal(1, Find("Board/Items").transform.childCount);
        Assert.Null(Tiles[0, 5].item ?? Tiles[5, 5].item ?? Tiles[6, 5].item);
        Near(new Vector3(16, 0, 9.6f), Find("Board/Storage/ButtonO(Clone)").transform.position);
        Near(new Vector3(13, 0, 9.6f), Find("Board/Storage/Add(Clone)").transform.position);

        Do(Back, "frames 3");
        OpenFirstLevel();
        // In level mode the Car refuses to be dragged, with a tip, and tile 3,3 stays empty.
        Place("Car", "3,3");
        Assert.Equal("该物体在关卡模式下不能拖动！", Tip);
        Assert.Null(Tiles[3, 3].item);
    }

    [Fact]
    public void LinesEndAtTheConnectorsOfAnInputALogicHoleAndADelayerHole()
    {
        NewPark();
        Place("ButtonX", "1,1");
        Place("MotorL", "5,1");
        Place("Add", "5,5");
        Place("DelayerConnect", "5,8");
        string button = Items + "ButtonX(Clone)";
        Wire(button, Items + "MotorL(Clone)");
        Wire(button, Items + "Add(Clone)/inputOne");
        Wire(button, Items + "DelayerConnect(Clone)/DelayerInputHole");
        // A tile is not an item, so this wire makes no line: the button has four Line children,
        // the template and three lines.
        Wire(button, "Board/Tiles/3,9");
        Do("frames 20");
        var b = Item<ButtonX>("ButtonX");
        var motor = Item<Motor>("MotorL");
        var hole = Item<Delayer>("DelayerConnect").delayerHole;
        Assert.Equal(new ItemOutput[] { motor, Item<LogicOperation>("Add").inputOne, hole }, Ends(b));
        Assert.Same(b.LineOutput[1], motor.LineInput.Single());
        foreach (var line in b.LineOutput.Skip(1)) Near(line.end.connector.position, line.endSphere.position);
        Assert.Equal(4, Enumerable.Range(0, b.transform.childCount).Count(i => b.transform.GetChild(i).name.StartsWith("Line")));
        // A delayer hole that already has one line becomes unwireable.
        Assert.True(hole.CantWire);
    }

    [Fact]
    public void WiringIsRefusedTwiceIntoItsOwnHoleIntoLockedOrFullTargetsAndLockedLinesStay()
    {
        OpenPark("Locked", Locked);
        string o = Items + "ButtonO(Clone)";
        // Refused in order: a second line to the same MotorR, the locked MotorL, the delayer hole
        // that already holds the Constant's line, and Add into its own inputTwo.
        Wire(o, Items + "MotorR(Clone)");
        Wire(o, Items + "MotorR(Clone)");
        Wire(o, Items + "MotorL(Clone)");
        Wire(o, Items + "DelayerConnect(Clone)/DelayerInputHole");
        Wire(Items + "Add(Clone)", Items + "Add(Clone)/inputTwo");
        Assert.Equal(new ItemOutput[] { Item<Motor>("MotorR") }, Ends(Item<ButtonO>("ButtonO")));
        Assert.Single(Item<LogicOperation>("Add").LineOutput);
        Assert.Single(Item<Delayer>("DelayerConnect").delayerHole.LineInput);

        // ButtonX's end sphere is locked by its flag, so no line starts from it.
        Wire(Items + "ButtonX(Clone)", Items + "MotorR(Clone)");
        Assert.Equal("线输入端锁住", Tip);
        Assert.Single(Item<ButtonX>("ButtonX").LineOutput);

        // Tapping the Constant's locked line to MotorR gives a tip instead of its delete canvas.
        Do("down " + Items + "Constant(Clone)/Line(Clone)/collider", "up");
        Assert.Equal("锁住的线不可编辑", Tip);
        Assert.False(Find(Items + "Constant(Clone)/Line(Clone)/Canvas").activeSelf);
    }

    [Fact]
    public void TappedLineShowsItsDeleteButtonTheMaskClosesAndDeleteRemovesIt()
    {
        NewPark();
        Place("ButtonX", "1,1");
        Place("MotorL", "6,6");
        Place("Constant", "2,4");
        Wire(Items + "ButtonX(Clone)", Items + "MotorL(Clone)");
        Do("frames 20");
        string line = Items + "ButtonX(Clone)/Line(Clone)";
        var mask = Find("UICanvas/CloseLineMask");
        // Tapping an item opens the info panel without the line mask or any line's delete canvas.
        Tap("Constant");
        Assert.True(Find("UICanvas/ItemInfoCanvas").activeSelf && !mask.activeSelf && !Find(line + "/Canvas").activeSelf);
        Do(CloseMenu);
        Do("down " + line + "/collider", "up");
        // Tapping a line shows its delete canvas and the full-screen mask; clicking the mask hides
        // both and keeps the line.
        Assert.True(Find(line + "/Canvas").activeSelf && mask.activeSelf);
        Do("click UICanvas/CloseLineMask");
        Assert.False(Find(line + "/Canvas").activeSelf || mask.activeSelf);
        Assert.Single(Item<Motor>("MotorL").LineInput);

        // Delete removes the line from both the button and the motor and destroys its object.
        Do("down " + line + "/collider", "up", "click " + line + "/Canvas/Button");
        Assert.Single(Item<ButtonX>("ButtonX").LineOutput);
        Assert.Empty(Item<Motor>("MotorL").LineInput);
        Assert.False(mask.activeSelf);
        Assert.Null(Engine.Find(line));
    }

    [Fact]
    public void TapShowsTheItemInfoAndTheMenusSetNoteConstantSettleCounterAndCar()
    {
        NewPark();
        Place("ButtonX", "3,3");
        Place("Note", "1,1");
        Place("Constant", "1,3");
        Place("SettleCounter", "1,5");
        Place("Car", "1,7");
        Tap("ButtonX");
        Assert.True(Find("UICanvas/ItemInfoCanvas").activeSelf);
        // Name and text come from ItemTable through ShowItemInfo.
        Assert.Equal("按钮X", Find<Text>("UICanvas/ItemInfoCanvas/ItemInfoName").text);
        Assert.Equal("按住手柄的X键时输出10，松开输出0。", Find<Text>("UICanvas/ItemInfoCanvas/ItemInfoContent").text);

        Do(CloseMenu);
        Tap("Note");
        // Choosing note4 sets both the label and the audio clip to Sol and closes the panel.
        Do("click " + Menus + "noteMenu/note4");
        var note = Item<Note>("Note");
        Assert.Equal("Sol", note.noteText.text);
        Assert.Equal("Sol", note.GetComponent<AudioSource>().clip.name);
        Assert.False(Find("UICanvas/ItemInfoCanvas").activeSelf);

        Tap("Constant");
        Do("toggle " + Menus + "constantMenu/sign", "click " + Menus + "constantMenu/tens/plus", "click " + Menus + "constantMenu/ones/plus", CloseMenu);
        Assert.Equal("-12", Item<ConstantStage>("Constant").constantValueTxt.text);

        Tap("SettleCounter");
        string numbers = "click " + Menus + "settleCounterMenu/numbersPanel/";
        // On a fresh counter, the sign toggle, one step on digit0 and two on digit2 show -102;
        // style5 shows the styleFlower object.
        Do("toggle " + Menus + "settleCounterMenu/numbersPanel/sign", numbers + "digit0/plus", numbers + "digit2/plus", numbers + "digit2/plus",
            "click " + Menus + "settleCounterMenu/stylesPanel/style5", CloseMenu);
        Assert.True(Find(Items + "SettleCounter(Clone)/styleFlower").activeSelf);
        Assert.Equal("-102", Find<Text>(Items + "SettleCounter(Clone)/styleFlower/value").text);

        Tap("Car");
        // The 20 frames let the car turn before its yaw is read as 90°.
        Do("click " + Menus + "carMenu/directions/direction1", "frames 20", CloseMenu);
        Assert.Equal(90, Item<Car>("Car").transform.eulerAngles.y, 1);
    }

    [Fact]
    public void ZeroDelayBecomesATenthAndLevelModeShowsTheDisabledTipInsteadOfAMenu()
    {
        NewPark();
        Place("DelayerConnect", "5,1");
        Tap("DelayerConnect");
        string minus = "click " + Menus + "delayerMenu/seconds/minus";
        // Three minus steps bring the delay to 0, which is refused with a tip and set to 0.1.
        Do(minus, minus, minus, CloseMenu);
        Assert.Equal("延时时间不能为0", Tip);
        Assert.Equal("0.1", Item<Delayer>("DelayerConnect").delayTimeText.text);

        Do(Back, "frames 3");
        OpenFirstLevel();
        // Level mode still shows the item info but shows the disabled tip in place of the
        // Constant's menu.
        Tap("Constant");
        Assert.Equal("常数", Find<Text>("UICanvas/ItemInfoCanvas/ItemInfoName").text);
        Assert.True(Find("UICanvas/LevelModeDisableTips").activeSelf);
        Assert.False(Find(Menus + "constantMenu").activeSelf);
    }

    [Fact]
    public void SaveStoresTheBoardUnderTheTypedTitleAndTheParkOpensTheSame()
    {
        NewPark("First");
        Place("ButtonX", "3,5");
        Place("MotorL", "7,5");
        Wire(Items + "ButtonX(Clone)", Items + "MotorL(Clone)");
        Do("type UICanvas/EditorPanel/Title Robot", "click UICanvas/EditorPanel/Save", Back, "frames 3");
        // The saved rows read: row 1 is ButtonX (0) at 3,5 with a line to row 2, and row 2 is
        // MotorL (18) at 7,5; states and flags are empty.
        Assert.Equal(new[] { "1,0,3,5,2;,,,", "2,18,7,5,,,," }, File.ReadAllLines(ParkFile("Robot")));
        Assert.Equal("Robot", Find<Text>("Canvas/CreateMode/ParkList/Robot/Name").text);

        Do("click Canvas/CreateMode/ParkList/Robot", "frames 20");
        Assert.Equal("Robot", Find<Text>("UICanvas/EditorPanel/Title").text);
        Assert.Same(Item<ButtonX>("ButtonX"), Tiles[3, 5].item);
        Assert.Equal(new ItemOutput[] { Item<Motor>("MotorL") }, Ends(Item<ButtonX>("ButtonX")));
    }

    [Fact]
    public void DragPansWithinTheLimitPinchZoomsWithinMinAndMaxAndKeysMoveThePivot()
    {
        NewPark();
        var vcam = Find<CinemachineVirtualCamera>("CameraPivot/VirtualCamera");
        // A drag from tile 5,5 pans the virtual camera to x 2; the same drag again stops at 3, the
        // pan limit.
        Do("down Board/Tiles/5,5", "move 360 540", "up", "frames 10");
        Near(new Vector3(2, 0, 0), vcam.transform.localPosition);
        Do("down Board/Tiles/5,5", "move 360 540", "up", "frames 10");
        Near(new Vector3(3, 0, 0), vcam.transform.localPosition);
        // Two upward drags and then four downward ones leave the camera at z 8 and then at z 2.
        Do("down 960 540", "move 960 0", "up", "down 960 540", "move 960 0", "up", "frames 10");
        Near(new Vector3(8, 20, 8), Camera.main.transform.position);
        Do("down 960 540", "move 960 1080", "up", "down 960 540", "move 960 1080", "up", "down 960 540", "move 960 1080", "up", "down 960 540", "move 960 1080", "up", "frames 10");
        Near(new Vector3(8, 20, 2), Camera.main.transform.position);

        // A small pinch gives 6.8; large pinches clamp the size to 3.5 and 7, and the main camera
        // follows.
        Do("pinch 200");
        Assert.Equal(6.8f, vcam.m_Lens.OrthographicSize, 3);
        Do("pinch 8000");
        Assert.Equal(3.5f, vcam.m_Lens.OrthographicSize);
        Do("pinch -8000");
        Assert.Equal(7f, vcam.m_Lens.OrthographicSize);
        Assert.Equal(7f, Camera.main.orthographicSize);

        // Holding D for 30 frames and E for 6 moves the pivot to (10, 21, 5) and the camera along
        // with it.
        Do("key D 30", "key E 6");
        Near(new Vector3(10, 21, 5), Find("CameraPivot").transform.position);
        Near(new Vector3(13, 21, 2), Camera.main.transform.position);
    }

    [Fact]
    public void BackReturnsToTheSelectScreenClearingTheLevelNameAndTheLevelBeingPlayed()
    {
        Start();
        OpenFirstLevel();
        // The level being played is the kept object named after the level, here "0", and "0" is
        // also the editor title.
        var level = ParkGlobalManager.Instance.currLevel;
        Assert.Equal("0", Find<Text>("UICanvas/EditorPanel/Title").text);
        Assert.NotNull(Engine.Find("0"));
        // Back must reset levelName to "" and destroy that object, so it is gone after the scene
        // change.
        Do(Back, "frames 3");
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        Assert.Equal("", ParkGlobalManager.Instance.levelName);
        Assert.True(level == null);
        Assert.Null(Engine.Find("0"));
    }
}
