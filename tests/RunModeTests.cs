/*
 * Plays saved parks in run mode and checks how controller input flows to outputs, using the placed
 * blocks' signal values and the lines the engine prints to Out. Most tests write a park file with
 * RunPark, which connects the controller through the select screen's settings before opening and
 * running the park. The first test builds its park in the editor instead, and the level test opens
 * a shipped level. Readings come in through "ble" commands and time passes through "frames"
 * commands, so each assertion about a delay or a tween follows a set number of frames.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Run mode: the controller's readings through lines, logic and delayers to motors, notes, car and settle counter.
// Rows are the save format (ID,type,x,y,io,oi,state,lock...) of a park the player saved earlier.
public class RunModeTests : GameTest
{
    /// <summary>
    /// Parent path of every placed block; a block's object name is its kind followed by "(Clone)".
    /// </summary>
    const string Items = "Board/Items/";

    // Writes the park, connects the controller in the settings, opens the park and runs it.
    void RunPark(params string[] rows)
    {
        // The Parks folder sits under the per-test data folder, so it has to be created before the
        // file is written; the list entry is named P after the file.
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Parks"));
        File.WriteAllLines(Path.Combine(Application.persistentDataPath, "Parks", "P.txt"), rows);
        Start();
        // Clicking Setting first marks the controller connected, so the later Run click starts run
        // mode; the 20 frames let the park load before Run is clicked.
        Do("click Canvas/Setting", "click Canvas/CreateMode/ParkList/P", "frames 20", "click UICanvas/EditorPanel/Run");
    }

    /// <summary>
    /// Reads the block's current signal value, the number most assertions below compare.
    /// </summary>
    static int Signal(string item) => Find<ItemBase>(Items + item + "(Clone)").GetSignalValue;

    [Fact]
    public void RunNeedsTheControllerHidesTheEditorAndStopBringsTheBoardBack()
    {
        NewPark("Run");
        Place("ButtonX", "3,5");
        Place("Car", "5,8");
        Wire(Items + "ButtonX(Clone)", Items + "Car(Clone)");
        // With no controller connected, this Run only opens the controller settings, which report
        // it connected, and the editor stays up.
        Do("click UICanvas/EditorPanel/Run");
        Assert.Contains("BLE settings: controller connected", Out.ToString());
        Assert.True(Find("UICanvas/EditorPanel").activeSelf);

        // The second Run starts run mode; its Stop button stays disabled until two frames have
        // passed.
        Find<Button>("UICanvas/EditorPanel/Run").onClick.Invoke();
        var stop = Find<Button>("UICanvas/PlayPanel/Stop");
        Assert.False(stop.enabled);
        Engine.Step(2);
        Assert.True(stop.enabled);
        Assert.False(Find("UICanvas/EditorPanel").activeSelf);
        Assert.True(Find("UICanvas/PlayPanel").activeSelf);
        Assert.False(Find("Board/Tiles").activeSelf);
        // Starting a run writes the board to temporarySave.txt: the button row lists the car's ID
        // 2 in its io field and the car keeps state 0.
        Assert.Equal(new[] { "1,0,3,5,2;,,,", "2,21,5,8,,,0," },
            File.ReadAllLines(Path.Combine(Application.persistentDataPath, "Parks", "temporarySave.txt")));

        // Holding X for 30 frames moves the car from z 8 to below 4; Stop puts it back on its
        // saved tile and shows the editor and tiles again.
        Do("ble x 1", "frames 30");
        Assert.True(Find(Items + "Car(Clone)").transform.position.z < 4);
        Do("click UICanvas/PlayPanel/Stop", "frames 3");
        Assert.Equal(new Vector3(5, 0, 8), Find(Items + "Car(Clone)").transform.position);
        Assert.Equal(" ", Find<Text>("UICanvas/EditorPanel/Title").text);
        Assert.True(Find("UICanvas/EditorPanel").activeSelf);
        Assert.True(Find("Board/Tiles").activeSelf);
    }

    [Fact]
    public void ButtonsGiveTenWhilePressedAndConstantsTheirValueFromRunStart()
    {
        // The constant already holds -12 when the run starts, before any input.
        RunPark("1,0,1,1,,,,", "2,1,1,3,,,,", "3,7,1,5,,,-12,");
        Assert.Equal(-12, Signal("Constant"));
        Transform model = Find(Items + "ButtonX(Clone)/model").transform;
        float up = model.localPosition.y;
        Do("ble x 1", "ble o 1");
        Assert.Equal(10, Signal("ButtonX"));
        Assert.Equal(10, Signal("ButtonO"));
        Assert.True(model.localPosition.y < up);
        // Releasing X lifts its model exactly back to the starting height, while O stays at 10
        // because it is still held.
        Do("ble x 0");
        Assert.Equal(0, Signal("ButtonX"));
        Assert.Equal(up, model.localPosition.y);
        Assert.Equal(10, Signal("ButtonO"));
    }

    [Fact]
    public void JoystickAndGyroScaleTheirAxisWithADeadZone()
    {
        RunPark("1,2,1,1,,,,", "2,3,1,3,,,,", "3,4,3,1,,,,", "4,5,3,3,,,,", "5,6,3,5,,,,");
        // Stick 0.1 and gyro 0.15 fall inside the dead zone and read 0; -0.5 reads -5 on the stick
        // and the gyro z, and gyro y 0.8 reads 10.
        Do("ble joy 0.1 -0.5", "ble gyro 0.15 0.8 -0.5 1");
        Assert.Equal(-5, Signal("JoystickX")); // the x block reads the stick's y
        Assert.Equal(0, Signal("JoystickY"));
        Assert.Equal(0, Signal("GyroX"));
        Assert.Equal(10, Signal("GyroY"));
        Assert.Equal(-5, Signal("GyroZ"));
    }

    [Fact]
    public void EachLogicOperationComputesFromBothHoles()
    {
        // constant 8 into every first hole, constant 3 into every second hole
        var rows = new[] { "1,7,0,0,,3;4;5;6;7;8;9;10;,8,", "2,7,10,0,,-3;-4;-5;-6;-7;-8;-9;-10;,3,",
            "3,8,5,1,,,,,,", "4,9,5,2,,,,,,", "5,10,5,3,,,,,,", "6,11,5,4,,,,,,",
            "7,12,5,5,,,,,,", "8,13,5,6,,,,,,", "9,14,5,7,,,,,,", "10,15,5,8,,,,,," };
        // Row 1 lists the logic IDs 3 to 10 and row 2 the same IDs negated, which the comment
        // above reads as the first and second hole.
        RunPark(rows);
        Do("frames 40");
        string[] ops = { "Add", "Subtract", "Multiply", "Divide", "Equal", "Unequal", "MoreThan", "LessThan" };
        // Traced with 8 and 3: 8+3=11, 8-3=5, 8*3=24, 8/3=3 as an integer, 8==3 gives 0, 8!=3
        // gives 1, 8>3 gives 1 and 8<3 gives 0.
        Assert.Equal(new[] { 11, 5, 24, 3, 0, 1, 1, 0 }, System.Array.ConvertAll(ops, Signal));
    }

    [Fact]
    public void DividingByZeroShowsThePopupWhoseButtonStops()
    {
        // The constant 5 is linked as a positive ID only, so it fills the first hole and the
        // second hole stays 0, which divides by zero.
        RunPark("1,7,1,5,,2;,5,", "2,11,5,5,,,,,,");
        Do("frames 5");
        Assert.True(Find("UICanvas/LimitExceededTips").activeSelf);
        Assert.Equal("原因：被除数为0\n模块：除法", Find<Text>("UICanvas/LimitExceededTips/Text").text);
        Assert.False(Find("UICanvas/PlayPanel").activeSelf);
        // Ok on the popup ends run mode and brings the editor back.
        Do("click UICanvas/LimitExceededTips/Ok", "frames 3");
        Assert.False(ParkGameManager.Instance.runMode);
        Assert.False(Find("UICanvas/LimitExceededTips").activeSelf);
        Assert.True(Find("UICanvas/EditorPanel").activeSelf);
    }

    [Fact]
    public void ConnectDelayerPassesTheValueLateDisconnectAtOnceThenDropsIt()
    {
        // Both delayers have state 1 and take ButtonX's output.
        RunPark("1,0,1,5,,2;3;,,", "2,16,5,3,,,1,", "3,17,5,7,,,1,");
        var connect = Find<Delayer>(Items + "DelayerConnect(Clone)");
        Do("ble x 1", "frames 2");
        // Two frames after the press, the connect delayer still outputs 0 while the disconnect
        // delayer already passes 10.
        Assert.Equal(0, connect.GetSignalValue);
        Assert.Equal(10, Signal("DelayerDisconnect"));
        Do("frames 30");
        float left = float.Parse(connect.delayTimeText.text);
        // Partway through the delay, the countdown text shows between 0.3 and 0.7.
        Assert.True(left > 0.3f && left < 0.7f);
        Do("frames 35");
        Assert.Equal(10, connect.GetSignalValue);
        Assert.Equal("10", connect.outputValueText.text);
        Assert.Equal("0", connect.delayTimeText.text);
        // Once the delay has run out, the connect delayer passes 10 and shows a 0 countdown, and
        // the disconnect delayer drops to 0.
        Assert.Equal(0, Signal("DelayerDisconnect"));

        Do("ble x 0", "frames 20", "ble x 1", "frames 130");
        Assert.Equal(10, connect.GetSignalValue); // pressed again while delaying: passed on after the delay
    }

    [Fact]
    public void OutputsDriveClampedMotorsNoteCarAndSettleCounter()
    {
        // Constants 25 and -3 feed the two motors; ButtonX feeds the note with state 2, the car at
        // 8,9 with state 1 and the settle counter with state 10;1.
        RunPark("1,7,1,1,2;,,25,", "2,18,3,1,,,,", "3,7,1,3,4;,,-3,", "4,19,3,3,,,,",
            "5,0,1,5,6;7;8;,,,", "6,20,3,5,,,2,", "7,21,8,9,,,1,", "8,22,3,7,,,10;1,");
        // -3 is reported as R=-30 and 25 as L=100, so motor values are scaled by ten and clamped
        // at 100.
        Assert.Contains("BLE motors L=100 R=-30", Out.ToString());
        Do("ble x 1", "frames 29");
        Assert.Contains("AudioSource.Play Mi", Out.ToString());
        // At 29 frames the note has played but the end animation has not; five frames later it
        // has.
        Assert.DoesNotContain("Animator.Play", Out.ToString());
        Do("frames 5");
        Assert.Contains("Animator.Play godzilla_Hit_PenHuo", Out.ToString());
        Transform car = Find(Items + "Car(Clone)").transform;
        Assert.True(car.position.x < 3.5f && Mathf.Approximately(car.position.z, 9)); // faces -x (direction 1)
        Do("ble x 0", "frames 2");
        float x = car.position.x;
        Do("frames 10");
        // After release the car keeps its x over ten frames, so it stops once its input drops.
        Assert.Equal(x, car.position.x);
    }

    [Fact]
    public void SettleCounterChangedBeforeHalfASecondDoesNotEnd()
    {
        RunPark("1,0,1,5,2;,,,", "2,22,3,5,,,10;0,");
        // The counter shows 10 after X has been held for 25 frames; releasing then changes the
        // value before half a second has passed, so no end animation plays in the next 60 frames.
        Do("ble x 1", "frames 25");
        Assert.Equal("10", Find<SettleCounter>(Items + "SettleCounter(Clone)").showInputValue.text);
        Do("ble x 0", "frames 60");
        Assert.DoesNotContain("Animator.Play", Out.ToString());
    }

    [Fact]
    public void BallPushedByTheCarIntoTheHoleGivesTenUntilItLeaves()
    {
        // Constant 2 drives the car at 5,8; the block at 5,6 links to the motor at 8,6, and the
        // block at 5,3 is the hole.
        RunPark("1,7,1,8,2;,,2,", "2,21,5,8,,,0,", "3,24,5,6,5;,,,", "4,23,5,3,,,,", "5,18,8,6,,,,");
        Do("frames 400");
        string log = Out.ToString();
        int entered = log.IndexOf("BLE motors L=100 R=0");
        Assert.True(entered >= 0);
        // The log has to show L=100 while the ball is in the hole and a later L=0 once it leaves;
        // the ball ends below z 2.6 with signal 0.
        Assert.True(log.IndexOf("BLE motors L=0 R=0", entered) > entered);
        Assert.Equal(0, Signal("Ball"));
        Assert.True(Find(Items + "Ball(Clone)").transform.position.z < 2.6f);
    }

    [Fact]
    public void SettlingALevelRecordsItDoneAndOpensTheNext()
    {
        Start();
        Do("click Canvas/Setting", "click Canvas/LevelScroll/Content/Chapter1/Level1", "frames 3");
        Wire(Items + "Constant(Clone)", Items + "SettleCounter(Clone)");
        // The level's constant, wired into its settle counter, settles within 35 frames; the first
        // level is stored under levelModeLevelDone0.
        Do("click UICanvas/EditorPanel/Run", "frames 35");
        Assert.Equal(1, PlayerPrefs.GetInt("levelModeLevelDone0"));
        Assert.Equal("通关！", Find<Text>("UICanvas/FloatTips").text);
        Do("click UICanvas/PlayPanel/Stop", "frames 3", "click UICanvas/EditorPanel/Back", "frames 3");
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
        // Back on the select screen, the done mark shows and only the next level of the same
        // chapter unlocks.
        Assert.True(Find("Canvas/LevelScroll/Content/Chapter1/Level1/done").activeSelf);
        Assert.False(Find("Canvas/LevelScroll/Content/Chapter1/Level2/lock").activeSelf);
        Assert.True(Find("Canvas/LevelScroll/Content/Chapter2/Level1/lock").activeSelf);
    }

    [Fact]
    public void LeavingTheSceneStopsTheMotors()
    {
        RunPark("1,0,1,5,2;,,,", "2,19,3,5,,,,");
        Do("ble x 1", "frames 2");
        // While X is held the last motor command is R=100; Stop alone has to send L=0 R=0.
        Assert.EndsWith("BLE motors L=0 R=100", Out.ToString().TrimEnd());
        Do("click UICanvas/PlayPanel/Stop");
        Assert.EndsWith("BLE motors L=0 R=0", Out.ToString().TrimEnd());
    }
}
