using System;
using System.Collections.Generic;
using System.Linq;
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The popups, each opened and answered through the UI manager as a player would.
/// </summary>
public class PopupTests
{
    static string TextAt(string path)
    {
        return GameHarness.Find(path).GetComponent<Text>().text;
    }

    static GameplayScene Game()
    {
        return GameHarness.Scene<GameplayScene>();
    }

    /// <summary>
    /// This starts from the main menu, and the level must already be unlocked or the tap is
    /// ignored.
    /// </summary>
    static void OpenLevel(int level)
    {
        GameHarness.Tap("Mid/ButtonRandom");
        GameHarness.Tap("Levels/Level (" + level + ")");
        GameHarness.Wait(2);
    }

    /// <summary>
    /// A deck tap starts the clock, then the W key wins and a tap on the panel opens the result.
    /// </summary>
    static void PlayAndWin(string deckPath, float seconds)
    {
        GameHarness.Tap(deckPath);
        // The game runs for the given seconds so the clock holds about that play time when the win
        // comes.
        Engine.Run(seconds, 0.25f);
        Engine.PressKey(KeyCode.W);
        GameHarness.Tap("PanelClick");
        GameHarness.Wait(1);
    }

    #region Settings
    [Fact]
    public void SettingFromMenu_RotationOpensLandscapeScenes()
    {
        GameHarness.Boot();
        GameHarness.Tap("Bot/Dim/ButtonSetting");
        Assert.Equal("Off", TextAt("Rotate/Toggle/Text"));

        GameHarness.Tap("Rotate/Toggle");
        Assert.Equal("On", TextAt("Rotate/Toggle/Text"));
        GameHarness.Tap("Close");
        // Close removes the popup, so its toggle can no longer be found.
        Assert.Null(GameHarness.Find("Rotate/Toggle"));
        // A level game played in portrait goes on in landscape, then in portrait again.
        OpenLevel(1);
        // A deck tap starts the game. Leaving it then keeps a level game in progress for the
        // landscape check.
        GameHarness.Tap("FoundationContainer/CardDeck");
        GameHarness.Tap("MenuBar/BtnBack");

        // The device is made to report landscape at 1920 by 1080.
        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Screen.width = 1920;
        Screen.height = 1080;
        GameHarness.Wait(1);
        GameHarness.Tap("Mid/ButtonWinning");
        Assert.Equal(ESceneID.GamePlaySceneLandscape, MyUGUIManager.Instance.CurrentScene.ID);
        // The game sizes its cards for landscape only when DataManager allows rotation too.
        GameHarness.Tap("Play");
        // In landscape the cards are sized with a ratio of 2.1.
        Assert.Equal(2.1f, GameController.Instance.CardRatio);
        GameHarness.Tap("TopBar/ButtonBack");
        GameHarness.Tap("Home");
        OpenLevel(1);
        Assert.Equal(ESceneID.GamePlaySceneLandscape, MyUGUIManager.Instance.CurrentScene.ID);
        // The landscape layout keeps its deck under a different path than portrait does.
        GameHarness.Tap("CardDeckContainer/CardDeck");
        GameHarness.Tap("MenuBar/BtnBack");

        // Turned off again, the next game opens in portrait however the device lies.
        GameHarness.Tap("Bot/Dim/ButtonSetting");
        Assert.Equal("On", TextAt("Rotate/Toggle/Text"));
        GameHarness.Tap("Rotate/Toggle");
        GameHarness.Tap("Close");
        OpenLevel(1);
        // With rotation off, the portrait scene opens even though the device still reports
        // landscape.
        Assert.Equal(ESceneID.GamePlayScene, MyUGUIManager.Instance.CurrentScene.ID);
        Assert.Equal(28, GameHarness.Find("CardPileContainer").GetComponentsInChildren<Card>().Length);
    }

    [Fact]
    public void SettingInGame_DrawThreeAndClockResumes()
    {
        GameHarness.Boot();
        OpenLevel(1);
        GameHarness.Tap("FoundationContainer/CardDeck");
        // One deck tap in the default mode draws a single card.
        Assert.Single(GameHarness.Get<List<int>>(Game(), "_listCardOutDeckIDs"));

        GameHarness.Tap("MenuBar/BtnSetting");
        float paused = Game()._currentTimes;
        GameHarness.Wait(3);
        // The settings popup pauses the clock, so three seconds pass without it moving.
        Assert.Equal(paused, Game()._currentTimes);
        Assert.Equal("Off", TextAt("Move3Card/Toggle/Text"));
        GameHarness.Tap("Move3Card/Toggle");
        Assert.Equal("On", TextAt("Move3Card/Toggle/Text"));
        GameHarness.Tap("Close");
        GameHarness.Wait(2);
        // Once the popup is closed the clock runs again: more than one of the two waited seconds
        // is counted.
        Assert.True(Game()._currentTimes > paused + 1);

        GameHarness.Tap("FoundationContainer/CardDeck");
        // In draw-three mode one tap adds three cards, giving 1 + 3 = 4.
        Assert.Equal(4, GameHarness.Get<List<int>>(Game(), "_listCardOutDeckIDs").Count);

        // The back key closes it too, and the clock runs on; the choice is kept after a restart.
        GameHarness.Tap("MenuBar/BtnSetting");
        paused = Game()._currentTimes;
        Engine.PressKey(KeyCode.Escape);
        Assert.Null(GameHarness.Find("Move3Card/Toggle"));
        GameHarness.Wait(2);
        Assert.True(Game()._currentTimes > paused + 1);

        GameHarness.Restart();
        GameHarness.Tap("Bot/Dim/ButtonSetting");
        // The draw-three choice survives the restart.
        Assert.Equal("On", TextAt("Move3Card/Toggle/Text"));
    }
    #endregion

    [Fact]
    public void Rating_RateOpensStoreAndIsRemembered_LaterJustCloses()
    {
        GameHarness.Boot();
        GameHarness.Tap("Bot/Dim/ButtonRate");
        GameHarness.Tap("BG/Later");
        Assert.Null(GameHarness.Find("BG/Later"));
        // Later only closes the popup and does not mark the game as rated.
        Assert.False(DataManager.IsRated);

        GameHarness.Tap("Bot/Dim/ButtonRate");
        GameHarness.Tap("BG/Rate");
        Assert.Null(GameHarness.Find("BG/Rate"));
        Assert.Equal(DataManager.RateURL, Application.LastOpenedURL);

        GameHarness.Restart();
        // The rated flag survives the restart.
        Assert.True(DataManager.IsRated);
    }

    [Fact]
    public void LevelWin_ShowsStarsAndTimes_ReplayAndNextDeal()
    {
        GameHarness.Boot();
        OpenLevel(1);
        PlayAndWin("FoundationContainer/CardDeck", 20);
        float fast = Game()._currentTimes;
        Assert.Equal("1", TextAt("Level"));
        Assert.Equal(GameUtilities.ConvertTime(fast), TextAt("Time"));
        // On the first win the best time equals this time.
        Assert.Equal(TextAt("Time"), TextAt("BestTime"));
        // A 20-second win is within the three-star time.
        Assert.True(GameHarness.Find("StarBlank (3)/Star").activeSelf);

        GameHarness.Tap("Replay");
        GameHarness.Wait(2);
        // Replay closes the result, keeps the same level and resets the moves.
        Assert.Null(GameHarness.Find("Next"));
        Assert.Equal(1, DataManager.CurrentLevel);
        Assert.Equal(0, Game()._moves);

        // Level 1 gives two stars up to 400 seconds, three up to 300.
        PlayAndWin("FoundationContainer/CardDeck", 350);
        Assert.True(GameHarness.Find("StarBlank (1)/Star").activeSelf);
        Assert.True(GameHarness.Find("StarBlank (2)/Star").activeSelf);
        Assert.False(GameHarness.Find("StarBlank (3)/Star").activeSelf);
        Assert.Equal(GameUtilities.ConvertTime(Game()._currentTimes), TextAt("Time"));
        // The best time keeps the faster, earlier win.
        Assert.Equal(GameUtilities.ConvertTime(fast), TextAt("BestTime"));

        GameHarness.Tap("Next");
        GameHarness.Wait(2);
        Assert.Equal(2, DataManager.CurrentLevel);
        Assert.Equal("Level: 2", TextAt("TopBar/TxtLevel"));
        Assert.Equal(24, GameHarness.Get<Stack<int>>(Game(), "_cardIDs").Count);
    }

    [Fact]
    public void WinningDeal_OpensOnBestTimes_WinShowsRank()
    {
        GameHarness.Boot();
        GameHarness.Tap("Mid/ButtonWinning");
        // Before any win, the top time reads 00:00.
        Assert.Equal("00:00", TextAt("Top1"));
        GameHarness.Tap("Play");
        GameHarness.Wait(2);

        PlayAndWin("FoundationContainer/CardDeck", 10);
        string first = TextAt("Time");
        Assert.Equal(first, TextAt("Top1"));
        // The mark shows the rank of the latest time only.
        Assert.True(GameHarness.Find("Top1/Mark").activeSelf);
        Assert.False(GameHarness.Find("Top2/Mark").activeSelf);

        GameHarness.Tap("Replay");
        GameHarness.Wait(2);
        PlayAndWin("FoundationContainer/CardDeck", 20);
        // A slower second win ranks second, and the mark moves to it.
        Assert.Equal(TextAt("Time"), TextAt("Top2"));
        Assert.False(GameHarness.Find("Top1/Mark").activeSelf);
        Assert.True(GameHarness.Find("Top2/Mark").activeSelf);

        GameHarness.Tap("Home");
        Assert.Equal(ESceneID.MainMenuScene, MyUGUIManager.Instance.CurrentScene.ID);
        GameHarness.Tap("Mid/ButtonWinning");
        // The best time is still shown when the winning scene is opened again.
        Assert.Equal(first, TextAt("Top1"));
        GameHarness.Tap("Home");
        Assert.Equal(ESceneID.MainMenuScene, MyUGUIManager.Instance.CurrentScene.ID);
    }

    [Fact]
    public void Lose_ContinueGoesOn_ReplayDealsAgain()
    {
        GameHarness.Boot();
        OpenLevel(1);
        // The L key forces the lose popup.
        Engine.PressKey(KeyCode.L);
        GameHarness.Tap("Continue");
        Assert.Null(GameHarness.Find("Continue"));
        GameHarness.Tap("FoundationContainer/CardDeck");
        Assert.Equal(1, Game()._moves);
        Engine.PressKey(KeyCode.L);
        // After Continue, another L does not bring the lose popup back.
        Assert.Null(GameHarness.Find("Continue"));

        // The hint button lets the lose popup come back.
        GameHarness.Tap("MenuBar/BtnHint");
        string deal = string.Join(",", GameHarness.Get<Stack<int>>(Game(), "_cardIDs"));
        Engine.PressKey(KeyCode.L);
        GameHarness.Tap("Replay");
        GameHarness.Wait(2);
        Assert.Null(GameHarness.Find("Replay"));
        Assert.Equal(0, Game()._moves);
        // Replay deals a new order, so the stock differs from the one before.
        Assert.NotEqual(deal, string.Join(",", GameHarness.Get<Stack<int>>(Game(), "_cardIDs")));
    }

    [Fact]
    public void AutoComplete_YesPlaysTheGameOut()
    {
        GameHarness.Boot();
        // A saved level 1 game: clubs and diamonds complete, the spade and heart kings and the
        // heart queen on the table, the heart jack and the spade queen in the stock. The queen
        // goes onto the spade king, so auto-complete starts with a draw that fits a foundation.
        GameStateData state = new GameStateData();
        int[] lastInFoundation = { 10, 25, 38, 48 };
        for (int i = 0; i < 4; i++)
        {
            state.ListFoundationPile[i].LastCard = new CardData { ID = lastInFoundation[i] };
        }
        state.ListPiles[0].ListCards.Add(new CardData { ID = 12 });
        state.ListPiles[1].ListCards.Add(new CardData { ID = 50 });
        state.ListPiles[2].ListCards.Add(new CardData { ID = 51 });
        state.ListCardInDeckIDs.AddRange(new[] { 49, 11 });
        // The saved state is for level 1, so opening level 1 goes on from it instead of dealing.
        DataManager.CurrentLevel = 1;
        DataManager.DateTimePlay = new DateTime(2024, 1, 1);
        DataManager.SaveGameState(state);
        OpenLevel(1);

        List<CardPile> piles = GameHarness.Get<List<CardPile>>(Game(), "_listCardPiles");
        // The move described above is made by tapping the last card of the second pile.
        Engine.Tap(piles[1].LastCard.gameObject);
        GameHarness.Wait(1);
        Assert.Equal("Do you want to auto complete", TextAt("Title"));
        GameHarness.Tap("Right");
        // This waits out the automatic play.
        GameHarness.Wait(5);

        Assert.Null(GameHarness.Find("Right"));
        Assert.All(piles, pile => Assert.Empty(pile.ListCards));
        // Every card ends in a foundation, 13 in each of the four.
        Assert.All(GameHarness.Get<List<FoundationPile>>(Game(), "_listFoundationPiles"),
            pile => Assert.Equal(13, pile.ListCards.Count));
        Assert.True(GameHarness.Find("PanelClick").activeSelf);
    }

    [Fact]
    public void LevelDetail_ShowsItsData()
    {
        GameHarness.Boot();
        bool played = false, closed = false;
        LevelDetailPopup popup = (LevelDetailPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.LevelDetailPopup);
        popup.setData("Level 7", "Win", "Under 06:00", "Under 04:00", () => closed = true, () => played = true);
        // The texts are read after a frame has run.
        Engine.Frame();
        Assert.Equal("Level 7", TextAt("Level"));
        Assert.Equal(new[] { "Win", "Under 06:00", "Under 04:00" },
            new[] { 1, 2, 3 }.Select(i => TextAt("RequireStar" + i)));

        GameHarness.Tap("Play");
        Assert.True(played);
        // Play runs its callback and closes the popup.
        Assert.Null(GameHarness.Find("RequireStar1"));

        popup = (LevelDetailPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.LevelDetailPopup);
        // The play callback may be null, and Close still runs the close callback.
        popup.setData("Level 8", "Win", "Under 05:00", "Under 03:00", () => closed = true, null);
        GameHarness.Tap("Close");
        Assert.True(closed);
    }
}
