using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level select (issue 6) and the theme scene (issue 8), driven from the main menu.
/// </summary>
public class LevelAndThemeTests
{
    [Fact]
    public void LevelSelectOpensLevelOneAndAWinUnlocksLevelTwo()
    {
        GameHarness.Boot();
        GameHarness.Tap("Mid/ButtonRandom");
        GameHarness.Wait(1);
        Assert.IsType<SelectLevelScene>(MyUGUIManager.Instance.CurrentScene);
        // On a fresh boot only level 1 is unlocked.
        Assert.False(GameHarness.Find("Levels/Level (1)/Lock").activeSelf);
        for (int level = 2; level <= 12; level++)
        {
            Assert.True(GameHarness.Find("Levels/Level (" + level + ")/Lock").activeSelf);
        }

        // A locked level ignores the tap.
        GameHarness.Tap("Levels/Level (2)");
        GameHarness.Wait(1);
        Assert.IsType<SelectLevelScene>(MyUGUIManager.Instance.CurrentScene);

        GameHarness.Tap("Levels/Level (1)");
        GameHarness.Wait(2);
        Assert.IsType<GameplayScene>(MyUGUIManager.Instance.CurrentScene);
        Assert.Equal("Level: 1", GameHarness.Find("TopBar/TxtLevel").GetComponent<Text>().text);

        // Won before the clock starts: within level 1's three-star time.
        Engine.PressKey(KeyCode.W);
        GameHarness.Wait(1);
        GameHarness.Tap("PanelClick");
        GameHarness.Wait(1);
        Assert.Equal(3, DataManager.GetLevelStar(1));
        // A three-star win on level 1 raises MaxLevel to 2, which unlocks the next level.
        Assert.Equal(2, DataManager.MaxLevel);

        // Next deals level 2; the back key returns to the level select.
        GameHarness.Tap("Next");
        GameHarness.Wait(1);
        Assert.Equal("Level: 2", GameHarness.Find("TopBar/TxtLevel").GetComponent<Text>().text);
        Engine.PressKey(KeyCode.Escape);
        GameHarness.Wait(1);
        Assert.IsType<SelectLevelScene>(MyUGUIManager.Instance.CurrentScene);
        // Level 1 shows all its stars. Level 2 shows none even though its Stars group is visible,
        // because it is unplayed.
        for (int star = 1; star <= 3; star++)
        {
            Assert.True(GameHarness.Find("Levels/Level (1)/Stars/Star" + star).activeSelf);
            Assert.False(GameHarness.Find("Levels/Level (2)/Stars/Star" + star).activeSelf);
        }
        Assert.False(GameHarness.Find("Levels/Level (2)/Lock").activeSelf);
        Assert.True(GameHarness.Find("Levels/Level (2)/Stars").activeSelf);
        // One win unlocks only one level.
        Assert.True(GameHarness.Find("Levels/Level (3)/Lock").activeSelf);
    }

    [Fact]
    public void ChosenThemesDressTheNextGameAndSurviveARestart()
    {
        GameHarness.Boot();
        GameHarness.Tap("Bot/Dim/ButtonTheme");
        GameHarness.Wait(1);
        Assert.IsType<ChangeSkinScene>(MyUGUIManager.Instance.CurrentScene);
        Assert.Equal("background_2", GameHarness.Find("Backgrounds/Theme2").GetComponent<Image>().sprite.name);
        // Theme 1 is the face theme selected on a fresh boot.
        Assert.True(GameHarness.Find("Faces/Theme1/Selected").activeSelf);

        // Background, back and face are each chosen separately.
        GameHarness.Tap("Backgrounds/Theme2");
        GameHarness.Tap("Backs/Theme2");
        GameHarness.Tap("Faces/Theme2");
        // The selection mark moves, so only one face theme is marked at a time.
        Assert.False(GameHarness.Find("Faces/Theme1/Selected").activeSelf);
        Assert.True(GameHarness.Find("Faces/Theme2/Selected").activeSelf);
        Engine.PressKey(KeyCode.Escape);
        GameHarness.Wait(1);
        Assert.IsType<MainMenuScene>(MyUGUIManager.Instance.CurrentScene);

        // The restart proves the choices were stored, not just held by the running scene.
        GameHarness.Restart();
        GameHarness.Tap("Mid/ButtonRandom");
        GameHarness.Wait(1);
        GameHarness.Tap("Levels/Level (1)");
        GameHarness.Wait(2);
        Assert.Equal("background_2", GameHarness.Find("Background").GetComponent<Image>().sprite.name);
        Assert.Equal("back_2", GameHarness.Find("FoundationContainer/CardDeck").GetComponent<Image>().sprite.name);
        int faces = 0;
        foreach (Card card in GameHarness.Find("CardPileContainer").GetComponentsInChildren<Card>())
        {
            string sprite = card.GetComponent<Image>().sprite.name;
            // Face-down cards use the back_2 sprite and face-up cards a sprite ending in _2.
            Assert.EndsWith(card.IsBack ? "back_2" : "_2", sprite);
            faces += card.IsBack ? 0 : 1;
        }
        // Level 1 deals exactly seven face-up cards into the table piles.
        Assert.Equal(7, faces);
    }
}
