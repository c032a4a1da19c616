/*
 * Drives the SelectLevel scene through clicks, typing and scroll commands, then checks its panels,
 * the PlayerPrefs keys and the park files under the test's data folder. Parks are written as text
 * files before Start, so the list built on load contains them, and level progress is set through
 * the levelModeLevelDone keys. Several tests reload SelectLevel and step three frames to check
 * that a choice lasts across loads.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// The select screen (SelectLevel): privacy, level mode list, chapters, parks, settings.
public class SelectScreenTests : GameTest
{
    /// <summary>
    /// Chapter N's levels sit under Ch + N, and each park's list entry sits under Parks + its name.
    /// </summary>
    const string Ch = "Canvas/LevelScroll/Content/Chapter", Parks = "Canvas/CreateMode/ParkList/";

    /// <summary>
    /// Park files are name.txt in the Parks folder, the same place RunPark writes to.
    /// </summary>
    static string Park(string name) => Path.Combine(Application.persistentDataPath, "Parks", name + ".txt");

    static void SavePark(string name, string rows = "")
    {
        // The folder is created first; empty rows give a park with no items.
        Directory.CreateDirectory(Path.GetDirectoryName(Park(name)));
        File.WriteAllText(Park(name), rows);
    }

    [Fact]
    public void PrivacyConsentIsAskedOnceAndRemembered()
    {
        // Without the privacy key the panel opens with the Yes and No buttons and no Ok.
        Start(privacyGiven: false);
        Assert.True(Find("Canvas/PrivacyPanel").activeInHierarchy);
        Assert.True(Find("Canvas/PrivacyPanel/FirstButtons/Yes").activeInHierarchy);
        Assert.False(Find("Canvas/PrivacyPanel/Ok").activeInHierarchy);

        Do("click Canvas/PrivacyPanel/FirstButtons/Yes");
        Assert.False(Find("Canvas/PrivacyPanel").activeInHierarchy);

        // After Yes, a reload shows the panel's Ok variant instead of the first-time buttons.
        SceneManager.LoadScene("SelectLevel");
        Engine.Step(3);
        Assert.False(Find("Canvas/PrivacyPanel/FirstButtons").activeSelf);
        Assert.True(Find("Canvas/PrivacyPanel/Ok").activeSelf);
    }

    [Fact]
    public void PrivacyNoQuitsAndLaterStartsShowOkAndReopenAtTop()
    {
        Start(privacyGiven: false);
        // No asks the engine to quit and leaves the privacy key at 0.
        Do("click Canvas/PrivacyPanel/FirstButtons/No");
        Assert.True(Engine.QuitRequested);
        Assert.False(Find("Canvas/PrivacyPanel").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("privacy"));

        // A fresh engine with consent given shows only Ok.
        Engine.Reset();
        Start();
        Assert.True(Find("Canvas/PrivacyPanel/Ok").activeInHierarchy);
        Assert.False(Find("Canvas/PrivacyPanel/FirstButtons").activeSelf);
        Do("click Canvas/PrivacyPanel/Ok");
        Assert.False(Find("Canvas/PrivacyPanel").activeSelf);
        var bar = Find<Scrollbar>("Canvas/PrivacyPanel/Scrollbar");
        // Reopening through ShowPrivacy moves the scrollbar from 0 back to 1.
        bar.value = 0;
        Do("click Canvas/ShowPrivacy");
        Assert.True(Find("Canvas/PrivacyPanel").activeSelf);
        Assert.Equal(1, bar.value);
    }

    [Fact]
    public void LevelListOpensFirstUndoneLevelOnly()
    {
        // With level 0 done, Chapter1/Level1 shows done, Level2 is open (neither locked nor done)
        // and both chapter 2 levels stay locked.
        PlayerPrefs.SetInt("levelModeLevelDone0", 1);
        SavePark("1"); // a park under the level's name does not hide the shipped level
        Start();
        Assert.True(Find(Ch + "1/Level1/done").activeSelf);
        Assert.False(Find(Ch + "1/Level2/lock").activeSelf || Find(Ch + "1/Level2/done").activeSelf);
        Assert.True(Find(Ch + "2/Level1/lock").activeSelf && Find(Ch + "2/Level2/lock").activeSelf);

        // Clicking a locked level leaves the scene unchanged.
        Do($"click {Ch}2/Level1", "frames 2");
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);

        Do($"click {Ch}1/Level2", "frames 3", "print Board/Items");
        Assert.Equal("LevelModeScene", SceneManager.GetActiveScene().name);
        Assert.Equal("1", ParkGlobalManager.Instance.currLevel.name);
        Assert.Contains("ButtonX(Clone) active (2, 0, 5)", Out.ToString());
        Assert.Contains("MotorL(Clone) active (5, 0, 7)", Out.ToString());
        // The shipped level loads with locked lines, one input line on the motor and the counter
        // at 10.
        Assert.True(Find<Line>("Board/Items/ButtonX(Clone)/Line(Clone)").isLock);
        Assert.Single(Find<ItemOutput>("Board/Items/MotorL(Clone)").LineInput);
        Assert.Equal("10", Find<Text>("Board/Items/SettleCounter(Clone)/styleRocket/value").text);

        // Two Run clicks and a Stop have to leave the counter at 10 and the motor with one line.
        Do("click UICanvas/EditorPanel/Run", "click UICanvas/EditorPanel/Run", "frames 2", "click UICanvas/PlayPanel/Stop", "frames 3");
        Assert.Equal("10", Find<Text>("Board/Items/SettleCounter(Clone)/styleRocket/value").text);
        Assert.Single(Find<ItemOutput>("Board/Items/MotorL(Clone)").LineInput);
    }

    [Fact]
    public void UnlockAllMarksEveryLevelDoneAndReloads()
    {
        Start();
        var before = Find("Canvas");
        Do("click Canvas/UnlockAll", "frames 3");
        // Unity's == reports a destroyed object as null, so this shows that the scene was
        // reloaded.
        Assert.True(before == null);
        // i/2+1 is the chapter and i%2+1 the level, so i=3 is Chapter2/Level2 with key
        // levelModeLevelDone3.
        for (int i = 0; i < 4; i++)
        {
            string level = Ch + (i / 2 + 1) + "/Level" + (i % 2 + 1);
            Assert.True(Find(level + "/done").activeSelf && !Find(level + "/lock").activeSelf, level);
            Assert.Equal(1, PlayerPrefs.GetInt("levelModeLevelDone" + i));
        }
    }

    [Fact]
    public void ChapterArrowsAndScrollingMoveTheTitle()
    {
        Start();
        var view = Find<ScrollRect>("Canvas/LevelScroll");
        var title = Find<ScrollRect>("Canvas/TitleScroll");
        Button last = Find<Button>("Canvas/LastChapter"), next = Find<Button>("Canvas/NextChapter");
        // Chapter 0 puts the title at 0 with only Next enabled; chapter 1 puts it at 1 with only
        // Last enabled.
        void At(int chapter)
        {
            Assert.Equal(chapter, title.horizontalNormalizedPosition, 3);
            Assert.Equal(chapter == 1, last.enabled);
            Assert.Equal(chapter == 0, next.enabled);
        }
        At(0);
        Do("click Canvas/NextChapter", "frames 15");
        At(1);
        Assert.Equal(0.502f, view.horizontalNormalizedPosition, 3);
        Do("click Canvas/LastChapter", "frames 15");
        At(0);
        Assert.Equal(0.002f, view.horizontalNormalizedPosition, 3);
        // Scrolling to 0.9 snaps to chapter 1 and to 0.1 back to chapter 0; the last pair ends at
        // chapter 0 after scrolling fully left.
        Do("scroll Canvas/LevelScroll 0.9", "frames 15");
        At(1);
        Do("scroll Canvas/LevelScroll 0.1", "frames 15");
        At(0);
        Do("scroll Canvas/LevelScroll 0.9", "frames 15", "scroll Canvas/LevelScroll 0", "frames 15");
        At(0);
    }

    [Fact]
    public void ParkListOpensTheParkWithItsBoardAndTitle()
    {
        // Alpha has a button at 3,5 linked to ID 2 at 7,5, so the motor gets one line; Beta is
        // empty.
        SavePark("Alpha", "1,0,3,5,2;,,,\n2,18,7,5,,,,\n");
        SavePark("Beta");
        Start();
        Assert.Equal("Alpha", Find<Text>(Parks + "Alpha/Name").text);
        Assert.Equal("Beta", Find<Text>(Parks + "Beta/Name").text);

        Do($"click {Parks}Alpha", "frames 3", "print Board/Items");
        Assert.Equal("CreateModeScene", SceneManager.GetActiveScene().name);
        Assert.Equal("Alpha", Find<Text>("UICanvas/EditorPanel/Title").text);
        Assert.Contains("ButtonX(Clone) active (3, 0, 5)", Out.ToString());
        Assert.Single(Find<ItemOutput>("Board/Items/MotorL(Clone)").LineInput);
    }

    [Fact]
    public void NewParkIsSavedUnderAFreeNameAndOpened()
    {
        SavePark("Zoo");
        Start();
        // Zoo is taken, so the new park becomes Zoo(1): it is saved as a file and opened empty.
        Do("type Canvas/CreateMode/ParkName Zoo", "click Canvas/CreateMode/NewPark", "frames 3");
        Assert.Equal("CreateModeScene", SceneManager.GetActiveScene().name);
        Assert.Equal("Zoo(1)", Find<Text>("UICanvas/EditorPanel/Title").text);
        Assert.True(File.Exists(Park("Zoo(1)")));
        Assert.Equal(0, Find("Board/Items").transform.childCount);

        Do("click UICanvas/EditorPanel/Back", "frames 3", "click Canvas/CreateMode/NewPark");
        // After Back the name field is empty, so the park is MyPark; the size set before the
        // frames pass gives a 10 by 10 board whose last tile is 9,9.
        Find<BoardManager>("GameManager").boardSize = new Vector2Int(10, 10); // an even board
        Do("frames 2");
        Assert.Equal("MyPark", Find<Text>("UICanvas/EditorPanel/Title").text);
        Assert.Equal("9,9", Find<BoardManager>("GameManager").tiles[9, 9].name);
        Assert.True(File.Exists(Park("MyPark")));
    }

    [Fact]
    public void DeleteParkAsksFirstAndBackOrMaskKeepIt()
    {
        SavePark("Alpha");
        SavePark("Beta");
        Start();
        var panel = Find("Canvas/DeletePanel");
        // Delete opens a confirm panel and a mask, both titled with the park name; Back or a mask
        // click closes them and keeps the file.
        Do($"click {Parks}Alpha/Delete");
        Assert.True(panel.activeSelf && Find("Canvas/DeleteMask").activeSelf);
        Assert.Equal("Delete“Alpha”？", Find<Text>("Canvas/DeletePanel/Title").text);
        Do("click Canvas/DeletePanel/Back");
        Assert.False(panel.activeSelf);
        Do($"click {Parks}Alpha/Delete", "click Canvas/DeleteMask");
        Assert.False(panel.activeSelf || Find("Canvas/DeleteMask").activeSelf);
        Assert.True(File.Exists(Park("Alpha")));

        // Confirming removes both the file and the list entry, and a reload does not bring the
        // entry back.
        Do($"click {Parks}Alpha/Delete", "click Canvas/DeletePanel/Delete", "frames 2");
        Assert.False(panel.activeSelf);
        Assert.False(File.Exists(Park("Alpha")));
        Assert.Null(Engine.Find(Parks + "Alpha"));
        SceneManager.LoadScene("SelectLevel");
        Engine.Step(3);
        Assert.Null(Engine.Find(Parks + "Alpha"));
        Assert.True(Find(Parks + "Beta").activeSelf);
    }

    [Fact]
    public void SettingsOpenTheControllerSettings()
    {
        Start();
        // Setting marks the controller connected and prints the BLE settings line.
        Do("click Canvas/Setting");
        Assert.True(ParkGlobalManager.Instance.BleConnect);
        Assert.Contains("BLE settings: controller connected", Out.ToString());
    }
}
