using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The UI framework's rules that the scenes and popups rest on, driven through the boot view.
/// </summary>
public class FrameworkTests
{
    static ESceneID Current()
    {
        return MyUGUIManager.Instance.CurrentScene.ID;
    }

    [Fact]
    public void MenuReachesScenesAndBackKeyReturnsThroughTheHistory()
    {
        GameHarness.Boot();
        Assert.Equal(ESceneID.MainMenuScene, Current());
        // The menu's root is captured here so the return trip can prove that the same object is
        // reactivated rather than rebuilt.
        GameObject menu = MyUGUIManager.Instance.CurrentScene.GameObject;

        GameHarness.Tap("Bot/Dim/ButtonMore");
        // The More button must open exactly the URL that DataManager holds, and that URL must be
        // an https link.
        Assert.Equal(DataManager.MoreGame, Application.LastOpenedURL);
        Assert.StartsWith("https://", DataManager.MoreGame);

        GameHarness.Tap("Mid/ButtonRandom");
        Assert.Equal(ESceneID.SelectLevelScene, Current());
        // Opening a scene deactivates the previous scene's root instead of destroying it.
        Assert.False(menu.activeSelf);

        // A locked level's button is disabled, so the tap must not open the game.
        GameHarness.Tap("Levels/Level (2)");
        Assert.Equal(ESceneID.SelectLevelScene, Current());
        GameHarness.Tap("Levels/Level (1)");
        Assert.Equal(ESceneID.GamePlayScene, Current());
        GameHarness.Wait(2f);

        // Each back press steps one scene back through the history: game, then level select, then
        // menu.
        Engine.PressKey(KeyCode.Escape);
        Assert.Equal(ESceneID.SelectLevelScene, Current());
        Engine.PressKey(KeyCode.Escape);
        Assert.Equal(ESceneID.MainMenuScene, Current());
        // The menu is checked only after a frame has run, and it must be the very object seen at
        // boot.
        Engine.Frame();
        Assert.True(menu.activeSelf);
        Assert.Equal(menu, MyUGUIManager.Instance.CurrentScene.GameObject);
    }

    [Fact]
    public void ShowPopupInitsAndEntersBeforeReturningAndStacksOverTheScene()
    {
        GameHarness.Boot();

        // setData right after ShowPopup needs the fields found in OnUGUIInit.
        RandomPopup random = (RandomPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.RandomPopup);
        random.setData(2, "Level 3", "01:00", "00:50", null, null);
        Assert.Equal("Level 3", GameHarness.Find("Level").GetComponent<Text>().text);
        // The popup has already entered by the time ShowPopup returns, so no frame is needed
        // before using it.
        Assert.Equal(EBaseState.Visible, random.State);

        MyUGUIPopup rating = MyUGUIManager.Instance.ShowPopup(EPopupID.RatingPopup);
        Transform canvas = MyUGUIManager.Instance.Canvas.transform;
        // A newly shown popup becomes the canvas's last child, so it draws above the scene and any
        // earlier popup.
        Assert.Equal(rating.GameObject.transform, canvas.GetChild(canvas.childCount - 1));

        // The back key goes to the topmost popup only.
        Engine.PressKey(KeyCode.Escape);
        Assert.False(rating.GameObject.activeSelf);
        Assert.True(random.GameObject.activeSelf);
        Assert.Equal(ESceneID.MainMenuScene, Current());

        // The same instance and view come back, entered again.
        Assert.Same(rating, MyUGUIManager.Instance.ShowPopup(EPopupID.RatingPopup));
        Assert.True(rating.GameObject.activeSelf);

        // A scene change hides the open popups.
        MyUGUIManager.Instance.ShowScene(ESceneID.ChangeSkinScene, false);
        // The hide is checked only after a frame has run.
        Engine.Frame();
        Assert.False(random.GameObject.activeSelf);
        Assert.False(rating.GameObject.activeSelf);
        // Going back from the skin scene reaches the menu, so a scene shown this way is still
        // recorded in the history.
        Engine.PressKey(KeyCode.Escape);
        Assert.Equal(ESceneID.MainMenuScene, Current());
    }

    [Fact]
    public void PoolReturnsKeepTheParentAndIgnoreARepeat()
    {
        GameHarness.Boot();
        string path = GameController.Instance.CardPoolName;
        GameObject card = MyPoolManager.Instance.Use(path);
        // Use hands the object out inactive, and the caller parents and activates it.
        Assert.False(card.activeSelf);
        card.transform.SetParent(MyUGUIManager.Instance.Canvas.transform, false);
        card.SetActive(true);

        MyPoolManager.Instance.Return(card);
        // A repeated Return must be ignored. The last two asserts prove it: a card held twice
        // would be handed out on both Use calls.
        MyPoolManager.Instance.Return(card);
        Assert.False(card.activeSelf);
        // Return leaves the parent the caller set.
        Assert.Equal(MyUGUIManager.Instance.Canvas.transform, card.transform.parent);

        Assert.Same(card, MyPoolManager.Instance.Use(path));
        Assert.NotSame(card, MyPoolManager.Instance.Use(path));
    }

    [Fact]
    public void CsvRowsAreNamedByTheFirstColumnAndLevelDataLoads()
    {
        // The blank row is skipped, the first column becomes the key and is not part of the
        // values, and the space before 580 is trimmed.
        var rows = MyCSV.DeserializeByRowAndRowName("1,600,400,300\r\n\r\n2, 580,385,290\r\n", false);
        Assert.Equal(2, rows.Count);
        Assert.Equal(new[] { "600", "400", "300" }, rows["1"]);
        Assert.Equal(new[] { "580", "385", "290" }, rows["2"]);

        GameHarness.Boot();
        for (int level = 1; level <= 12; level++)
        {
            LevelData data = DataManager.GetLevelData(level);
            // Star times fall strictly from one star to three on every level.
            Assert.True(data.Time1Star > data.Time2Star && data.Time2Star > data.Time3Star, "level " + level);
        }
        // A level past the last row has no data and comes back null.
        Assert.Null(DataManager.GetLevelData(13));
    }
}
