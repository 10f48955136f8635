using System;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The daily challenge through the manager: the calendar scene, a won day's cup, crown and popup,
/// the trophy room, and the choice of the next open day.
/// </summary>
public class DailyTests
{
    static ESceneID Current()
    {
        return MyUGUIManager.Instance.CurrentScene.ID;
    }

    /// <summary>
    /// The active cell of that day under the container at path.
    /// </summary>
    static DayCell Cell(string days, int day)
    {
        foreach (Transform child in GameHarness.Find(days).transform)
        {
            DayCell cell = child.GetComponent<DayCell>();
            if (child.gameObject.activeSelf && cell.Day == day)
            {
                return cell;
            }
        }
        return null;
    }

    static string Sprite(DayCell cell)
    {
        return cell.transform.Find("Background").GetComponent<Image>().sprite.name;
    }

    static string Text(string path)
    {
        return GameHarness.Find(path).GetComponent<Text>().text;
    }

    static void OpenDaily()
    {
        GameHarness.Tap("Mid/ButtonDaily");
        GameHarness.Wait(0.5f);
        Assert.Equal(ESceneID.DaillyChallengeScene, Current());
    }

    /// <summary>
    /// Starts the clock with a tap on the deck (a win needs a time), wins with W and taps the win
    /// panel, which starts the cup.
    /// </summary>
    static void Win()
    {
        GameHarness.Tap("FoundationContainer/CardDeck");
        GameHarness.Wait(2f);
        Engine.PressKey(KeyCode.W);
        GameHarness.Wait(0.5f);
        GameHarness.Tap("PanelClick");
    }

    static void Play(DateTime day)
    {
        GameHarness.Tap("BtnPlay");
        GameHarness.Wait(1f);
        Assert.Equal(ESceneID.GamePlayScene, Current());
        Assert.Equal("Daily Challenge", Text("TopBar/TxtLevel"));
        Assert.Equal(day, DataManager.DateTimePlay.Date);
    }

    [Fact]
    public void DailyShowsThisMonthWithTodaySelectedAndLaterDaysDimmed()
    {
        GameHarness.Boot();
        DateTime today = DateTime.Today;
        OpenDaily();

        Assert.Equal(today.ToString("MMMM yyyy"), Text("TxtMonth"));
        Assert.Equal("0", Text("TxtTotalCup"));
        Assert.Equal(DateTime.DaysInMonth(today.Year, today.Month), GameHarness.Find("Days").transform.childCount);
        Assert.Equal(DayCell.ECellState.Selected, Cell("Days", today.Day).CellState);
        Assert.Equal(today, DataManager.DateTimePlay);
        // The first day played is today: no month before this one, none after.
        Assert.False(GameHarness.Find("BtnPrev").GetComponent<Button>().interactable);
        Assert.False(GameHarness.Find("BtnNext").GetComponent<Button>().interactable);

        if (today.Day < DateTime.DaysInMonth(today.Year, today.Month))
        {
            DayCell later = Cell("Days", today.Day + 1);
            Assert.Equal(DayCell.ECellState.Disable, later.CellState);
            Assert.True(later.transform.Find("Background").GetComponent<Image>().color.a < 1f);
            Engine.Tap(later.gameObject);
            Engine.Frame();
            Assert.NotNull(GameHarness.Find("Container/ButtonRight"));
            Assert.Equal(today, DataManager.DateTimePlay);
            GameHarness.Tap("Container/ButtonRight");
        }

        Engine.PressKey(KeyCode.Escape);
        Assert.Equal(ESceneID.MainMenuScene, Current());
    }

    [Fact]
    public void WinningADayRunsTheCupCrownsItAndDealsTheNextOpenDay()
    {
        GameHarness.Boot();
        DateTime today = DateTime.Today;
        DateTime earlier = today.AddDays(-1);
        if (earlier.Month != today.Month)
        {
            // On the 1st the scene opens on last month, as after playing a day of it.
            DataManager.DateTimePlay = earlier;
            DayCell.IsSetFromDate = false;
        }
        OpenDaily();
        Engine.Tap(Cell("Days", earlier.Day).gameObject);
        Engine.Frame();
        Assert.Equal(DayCell.ECellState.Selected, Cell("Days", earlier.Day).CellState);
        Assert.Equal(earlier, DataManager.DateTimePlay);
        Play(earlier);

        Win();
        GameHarness.Wait(2f);
        // The calendar is up and the cup is on its way; the day's crown waits for it.
        Assert.True(GameHarness.Find("CalendarPopup").activeSelf);
        DayCell won = Cell("CalendarPopup/Days", earlier.Day);
        Assert.Equal("day_not_choose", Sprite(won));
        GameHarness.Wait(0.8f);
        GameObject cup = GameHarness.Find("Cup");
        Assert.False(cup.activeSelf);
        Assert.True(Math.Abs(won.transform.position.x - cup.transform.position.x) < 1f);
        Assert.True(Math.Abs(won.transform.position.y - cup.transform.position.y) < 1f);
        Assert.Equal("crown", Sprite(won));
        Assert.Equal(1, DataManager.TotalCup);
        GameHarness.Wait(1.2f);
        Assert.False(GameHarness.Find("CalendarPopup").activeSelf);
        Assert.Equal(earlier.ToShortDateString(), Text("Date"));

        // Daily deals the next open day: today.
        GameHarness.Tap("Daily");
        GameHarness.Wait(1f);
        Assert.Equal(today, DataManager.DateTimePlay);
        Assert.Equal("Playing Daily Challenge " + today.ToShortDateString(), Text("TxtDailyChallenge"));

        Win();
        GameHarness.Wait(2.8f);
        Assert.Equal("crown_special", Sprite(Cell("CalendarPopup/Days", today.Day)));
        GameHarness.Wait(1.2f);
        GameHarness.Tap("Menu");
        Assert.Equal(ESceneID.MainMenuScene, Current());

        // Back in the scene: the last day played is selected, both days crowned, two cups.
        OpenDaily();
        Assert.Equal("2", Text("TxtTotalCup"));
        Assert.Equal(DayCell.ECellState.Selected, Cell("Days", today.Day).CellState);
        Assert.Equal("crown_special", Sprite(Cell("Days", today.Day)));
        if (earlier.Month == today.Month)
        {
            Assert.Equal("crown", Sprite(Cell("Days", earlier.Day)));
        }
    }

    [Fact]
    public void TrophyRoomShowsAMonthsTrophyOnceEveryDayIsWon()
    {
        GameHarness.Boot();
        DateTime last = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1);
        for (int day = 1; day < last.Day; day++)
        {
            DataManager.SetDateTime(new DateTime(last.Year, last.Month, day), 60, 10);
        }
        // The scene opens on the last day played: last month's last day.
        DataManager.DateTimePlay = last;
        DayCell.IsSetFromDate = false;
        OpenDaily();
        Assert.Equal(last.ToString("MMMM yyyy"), Text("TxtMonth"));
        Assert.Equal("crown", Sprite(Cell("Days", 1)));

        // The room shows this year: in January last month's cups are not in it.
        bool thisYear = last.Year == DateTime.Today.Year;
        string month = "Months/Month" + last.Month;
        GameHarness.Tap("BtnTrophy");
        Assert.Equal(thisYear ? "trophy_gray" : "trophy_cell", GameHarness.Find(month + "/Content").GetComponent<Image>().sprite.name);
        Assert.Equal(thisYear, GameHarness.Find(month + "/TxtInProgress").activeSelf);
        GameHarness.Tap("BtnClose");
        Assert.Null(GameHarness.Find("Months"));

        Play(last);
        Win();
        GameHarness.Wait(4f);
        GameHarness.Tap("Menu");
        OpenDaily();
        GameHarness.Tap("BtnTrophy");
        Assert.Equal("trophy_yellow", GameHarness.Find(month + "/Content").GetComponent<Image>().sprite.name);
        Assert.False(GameHarness.Find(month + "/TxtInProgress").activeSelf);
        Engine.PressKey(KeyCode.Escape);
        Assert.Null(GameHarness.Find("Months"));
        Assert.Equal(ESceneID.DaillyChallengeScene, Current());
    }

    [Fact]
    public void NextOpenDayAfterAWin()
    {
        GameHarness.Boot();
        DateTime today = DateTime.Today;
        // The win date itself when it is open.
        Assert.Equal(today, DailyChallengeScene.GetAvaiableDayAfterWin(today));

        // Else the first open day from it up to today.
        Store(today.AddDays(-2), 2);
        Assert.Equal(today, DailyChallengeScene.GetAvaiableDayAfterWin(today.AddDays(-2)));

        // None up to today: the nearest open day before it in its month (a date past today
        // leaves only that search).
        DateTime win = new DateTime(today.Year + 1, 3, 10);
        Store(new DateTime(today.Year + 1, 3, 8), 2);
        Assert.Equal(new DateTime(today.Year + 1, 3, 7), DailyChallengeScene.GetAvaiableDayAfterWin(win));

        // None in its month before it either (the month before does not count): the win date.
        PlayerPrefs.DeleteAll();
        Store(new DateTime(today.Year + 1, 3, 1), 9);
        Assert.Equal(win, DailyChallengeScene.GetAvaiableDayAfterWin(win));

        // Today won and every earlier day of this month too: the win date.
        PlayerPrefs.DeleteAll();
        Store(new DateTime(today.Year, today.Month, 1), today.Day);
        Assert.Equal(today, DailyChallengeScene.GetAvaiableDayAfterWin(today));
    }

    /// <summary>
    /// Stores a time for count days from first on.
    /// </summary>
    static void Store(DateTime first, int count)
    {
        for (int i = 0; i < count; i++)
        {
            DataManager.SetDateTime(first.AddDays(i).ToShortDateString(), 30, 5);
        }
    }
}
