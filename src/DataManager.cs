/*
 * Keeps the game's persistent progress in PlayerPrefs, along with a few static in-memory values:
 * level unlocks, per-level and daily-challenge results, the top-three winning-deal times, cups,
 * trophies, themes and settings. LoadData must run at startup. It reads the unlocked level, the
 * cup total and the draw setting, then calls LoadLevelData to parse the level and general CSV
 * resources into static dictionaries that GetLevelData, RateURL and MoreGame read. SaveGame
 * records a finished game by mode through the setters below. An unfinished game is built into a
 * GameStateData by the Save* helpers, stored as JSON by SaveGameState and read back by
 * GetGameState.
 */
using MyClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DataManager
{
    /// <summary>
    /// Stored in GameStateData.GameMode. JsonUtility writes enums as their integer value, so
    /// reordering these members changes what saved states mean.
    /// </summary>
    public enum EGameMode
    {
        RandomShuffle,
        WinningDeal,
        DailyChallenge,
    }

    private const string SAVENAME_STAR = "SAVENAME_STAR_";

    private const string SAVENAME_MOVES = "SAVENAME_MOVES_";

    private const string SAVENAME_TIME = "SAVENAME_TIME_";

    /// <summary>
    /// Despite its text, this key holds _maxLevel, the highest unlocked level, as written by
    /// UpMaxLevel and OnCurrentLevelChanged.
    /// </summary>
    private const string SAVENAME_CURRENT_LEVEL = "SAVENAME_DATE_TIME_";

    private const string SAVENAME_BEST_SCORE = "SAVENAME_BEST_SCORE";

    private const string SAVENAME_GAME_STATE = "SAVENAME_GAME_STATE";

    /// <summary>
    /// A single key shared by every level, not one key per level.
    /// </summary>
    private const string SAVENAME_LEVEL_BEST_TIME = "SAVENAME_LEVEL_BEST_TIME";

    private const string SAVENAME_TOTAL_CUP = "SAVENAME_TOTAL_CUP";

    private const string SAVENAME_MOVE_3_CARD = "SAVENAME_MOVE_3_CARD";

    private const string SAVENAME_SPECIAL_CROWN = "SAVENAME_SPECIAL_CROWN";

    private const string SAVENAME_TROPHY = "SAVENAME_TROPHY";

    private const string SAVENAME_THEME_BACKGROUND = "SAVENAME_THEME_BACKGROUND";

    private const string SAVENAME_THEME_FRONT = "SAVENAME_THEME_FRONT";

    private const string SAVENAME_THEME_CARDBACK = "SAVENAME_THEME_CARDBACK";

    private const string SAVENAME_FIRST_DAY = "SAVENAME_FIRST_DAY";

    /// <summary>
    /// Prefix for per-month completion counts; the year and month are appended with no separator.
    /// </summary>
    private const string SAVENAME_TOTAL_CUP_DATETIME = "SAVENAME_TOTAL_CUP_DATETIME";

    private const string SAVENAME_LAST_LEVEL_PAGE = "SAVENAME_LAST_LEVEL_PAGE";

    public static string SaveGameString { get => _saveGameString; set => _saveGameString = value; }

    public static bool IsAllowRotate { get; set; }

    private static int _currentLevel;

    public static int CurrentLevel
    {
        get
        {
            return _currentLevel;
        }
        // Every assignment, including ++, goes through OnCurrentLevelChanged and may raise and
        // persist the max level.
        set
        {
            _currentLevel = value;

            OnCurrentLevelChanged();
        }
    }

    private static int _totalCup;

    /// <summary>
    /// In-memory count of distinct completed challenge dates. This setter does not persist the
    /// value; only SetTotalCup(int) writes it to PlayerPrefs.
    /// </summary>
    public static int TotalCup
    {
        get
        {
            return _totalCup;
        }
        set
        {
            _totalCup = value;
        }
    }

    private static int _maxLevel;

    public static int MaxLevel
    {
        get { return _maxLevel; }
    }

    public static EGameMode GameMode { get; set; }

    public static DateTime DateTimePlay { get; set; }

    public static bool IsMove3Card { get; set; }

    #region Logical
    /// <summary>
    /// Must run before levels or URLs are used. Assigning _currentLevel directly skips the setter,
    /// so the -1 never touches the stored max level.
    /// </summary>
    public static void LoadData()
    {
        _currentLevel = -1;

        _maxLevel = PlayerPrefs.GetInt(SAVENAME_CURRENT_LEVEL, 1);

        _totalCup = GetTotalCup();

        IsMove3Card = GetMove3Card();

        LoadLevelData();
    }

    /// <summary>
    /// Clears any saved unfinished game first, then records results by mode. Returns 1, 2 or 3 when
    /// a winning-deal time reaches the Fast, Medium or Slow best-time slot, and -1 otherwise,
    /// including for the other two modes.
    /// </summary>
    public static int SaveGame(EGameMode mode, float times, int moves, int star = 0)
    {
        Debug.Log("Save Game");
        ResetGameState();

        switch (mode)
        {
            case EGameMode.RandomShuffle:
                // Per-level results are keyed by CurrentLevel, so it must be set before this call.
                SetLevelTime(DataManager.CurrentLevel, times);
                SetLevelMoves(DataManager.CurrentLevel, moves);
                SetLevelBestTime(times);
                SetLevelStar(DataManager.CurrentLevel, star);
                break;
            case EGameMode.DailyChallenge:
                Debug.Log("EGameMode.DailyChallenge SetDateTime: " + DateTimePlay.ToShortDateString());
                SetDateTime(DateTimePlay, times, moves);
                DateTime now = DateTime.Now;
                // The crown is only awarded when the played date is today, not when a past date is
                // played.
                if (DateTimePlay.Day == now.Day &&
                    DateTimePlay.Month == now.Month &&
                    DateTimePlay.Year == now.Year)
                {
                    SetSpecialCrown(DateTimePlay);
                }

                // This monthly counter rises on every daily save, including repeats of a date
                // already completed, unlike the global cup count in SetDateTime.
                int totalCup = GetTotalCup(DateTimePlay.Year, DateTimePlay.Month);
                SetTotalCup(DateTimePlay.Year, DateTimePlay.Month, totalCup + 1);
                break;
            case EGameMode.WinningDeal:
                // Stored slots are read in order until the first empty one (value 0), where the
                // new time is appended and reading stops. If all three slots are full, the new
                // time replaces the last slot only when it is faster. For example, stored 30, 45,
                // 0 with 40 gives 30, 45, 40, which sorts to 30, 40, 45.
                List<float> bestTimes = new List<float>();
                for (int i = 0; i < 3; i++)
                {
                    float value = GetBestTime(i);
                    if (value > 0)
                    {
                        bestTimes.Add(value);
                    }
                    else
                    {
                        bestTimes.Add(times);
                        break;
                    }
                }
                if (bestTimes[bestTimes.Count - 1] > times)
                {
                    bestTimes[bestTimes.Count - 1] = times;
                }

                for (int i = 0; i < bestTimes.Count; i++)
                {
                    Debug.Log("Best Time: " + i + ": " + bestTimes[i]);
                }

                // Ascending order puts the fastest time in slot 0 before writing back.
                bestTimes.Sort();

                for (int i = 0; i < bestTimes.Count; i++)
                {
                    SetBestTime(i, bestTimes[i]);
                }

                for (int i = 0; i < bestTimes.Count; i++)
                {
                    Debug.Log("Best Time: " + i + ": " + bestTimes[i]);
                }

                // Rank is found by comparing against the slots just written; a time equal to the
                // fastest slot returns 1.
                if (times <= GetBestTime(TopSaveType.Fast))
                    return 1;
                if (times <= GetBestTime(TopSaveType.Medium))
                    return 2;
                if (times <= GetBestTime(TopSaveType.Slow))
                    return 3;

                break;
        }
        return -1;
    }

    /// <summary>
    /// The slot index is appended to the key, giving one float per rank.
    /// </summary>
    public static void SetBestTime(int index, float times)
    {
        PlayerPrefs.SetFloat(SAVENAME_BEST_SCORE + index.ToString(), times);
    }

    public static float GetBestTime(int index)
    {
        return PlayerPrefs.GetFloat(SAVENAME_BEST_SCORE + index.ToString(), 0);
    }

    /// <summary>
    /// Counts the days of the month whose challenge has a stored time above 0. For example, with
    /// every day of a 30-day month completed, it returns 30.
    /// </summary>
    public static int GetCupInMonth(int month, int year)
    {
        int daysInMonth = DateTime.DaysInMonth(year, month);
        int cups = 0;
        for (int i = 1; i <= daysInMonth; i++)
        {
            if (GetDateTimeTime(new DateTime(year, month, i)) > 0)
            {
                cups++;
            }
        }
        return cups;
    }

    /// <summary>
    /// Keyed by month number alone, so the same month in different years shares one flag.
    /// </summary>
    public static void SetTrophy(int month)
    {
        PlayerPrefs.SetInt(SAVENAME_TROPHY + month.ToString(), 1);
    }

    public static int GetTrophy(int month)
    {
        return PlayerPrefs.GetInt(SAVENAME_TROPHY + month.ToString(), 0);
    }

    public static void SetTotalCup(int totalCup)
    {
        PlayerPrefs.SetInt(SAVENAME_TOTAL_CUP, totalCup);
    }

    public static int GetTotalCup()
    {
        return PlayerPrefs.GetInt(SAVENAME_TOTAL_CUP, 0);
    }

    /// <summary>
    /// The completion check runs before storing, so the global cup count rises only the first time
    /// a date gets a time above 0. After storing, a trophy is set once every day of that month has
    /// a time.
    /// </summary>
    public static void SetDateTime(DateTime dateTime, float time, int moves)
    {
        if (GetDateTimeTime(dateTime) <= 0)
        {
            _totalCup++;
            SetTotalCup(_totalCup);
        }
        SetDateTime(dateTime.ToShortDateString(), time, moves);


        int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);

        if (daysInMonth == GetCupInMonth(dateTime.Month, dateTime.Year))
        {
            SetTrophy(dateTime.Month);
        }
    }

    /// <summary>
    /// Keys are the date's short string plus TIME or MOVES. ToShortDateString follows the current
    /// culture, so the getters find these keys only under the same culture. Moves are stored as a
    /// float.
    /// </summary>
    public static void SetDateTime(string dateTime, float time, int moves)
    {
        Debug.Log("SetDateTime: " + dateTime);
        PlayerPrefs.SetFloat(dateTime + "TIME", time);
        PlayerPrefs.SetFloat(dateTime + "MOVES", moves);
    }

    public static float GetDateTimeTime(DateTime dateTime)
    {
        return PlayerPrefs.GetFloat(dateTime.ToShortDateString() + "TIME", 0);
    }

    public static float GetDateTimeMoves(DateTime dateTime)
    {
        return PlayerPrefs.GetFloat(dateTime.ToShortDateString() + "MOVES", 0);
    }

    public static void SetTotalCup(int year, int month, int totalCup)
    {
        PlayerPrefs.SetInt(SAVENAME_TOTAL_CUP_DATETIME + year.ToString() + month.ToString(), totalCup);
    }

    public static int GetTotalCup(int year, int month)
    {
        return PlayerPrefs.GetInt(SAVENAME_TOTAL_CUP_DATETIME + year.ToString() + month.ToString(), 0);
    }

    public static void SetSpecialCrown(DateTime dateTime)
    {
        PlayerPrefs.SetInt(SAVENAME_SPECIAL_CROWN + dateTime.ToShortDateString(), 1);
    }

    public static int GetSpecialCrown(DateTime dateTime)
    {
        return PlayerPrefs.GetInt(SAVENAME_SPECIAL_CROWN + dateTime.ToShortDateString(), 0);
    }

    /// <summary>
    /// A stored 0 means there is no best time yet, so any time counts as best then. Returns whether
    /// this time became the new best.
    /// </summary>
    public static bool CheckIsBestTime(float time)
    {
        float bestTime = GetLevelBestTime();
        if (time < bestTime || bestTime == 0)
        {
            SetLevelBestTime(time);
            return true;
        }
        return false;
    }

    public static void SetLevelBestTime(float time)
    {
        // Keeps the smaller of the stored and new times, treating 0 as unset.
        if (PlayerPrefs.GetFloat(SAVENAME_LEVEL_BEST_TIME, 0) == 0)
        {
            PlayerPrefs.SetFloat(SAVENAME_LEVEL_BEST_TIME, time);
        }
        else
        if (time < PlayerPrefs.GetFloat(SAVENAME_LEVEL_BEST_TIME, 0))
        {
            PlayerPrefs.SetFloat(SAVENAME_LEVEL_BEST_TIME, time);
        }
    }

    public static float GetLevelBestTime()
    {
        return PlayerPrefs.GetFloat(SAVENAME_LEVEL_BEST_TIME, 0);
    }

    public static void SetLevelStar(int level, int star)
    {
        PlayerPrefs.SetInt(SAVENAME_STAR + level, star);
    }

    public static int GetLevelStar(int level)
    {
        return PlayerPrefs.GetInt(SAVENAME_STAR + level, 0);
    }

    public static void SetLevelTime(int level, float times)
    {
        PlayerPrefs.SetFloat(SAVENAME_TIME + level, times);
    }

    public static float GetLevelTime(int level)
    {
        return PlayerPrefs.GetFloat(SAVENAME_TIME + level, 0);
    }

    public static void SetLevelMoves(int level, int moves)
    {
        PlayerPrefs.SetInt(SAVENAME_MOVES + level, moves);
    }

    public static int GetLevelMoves(int level)
    {
        return PlayerPrefs.GetInt(SAVENAME_MOVES + level, 0);
    }

    /// <summary>
    /// A level counts as passed once a star value above 0 is stored; SaveGame's default star of 0
    /// does not pass it.
    /// </summary>
    public static bool CheckPassedLevel(int level)
    {
        return PlayerPrefs.GetInt(SAVENAME_STAR + level, 0) > 0;
    }

    /// <summary>
    /// The setter already raises the max level, so the second OnCurrentLevelChanged call finds
    /// nothing to change.
    /// </summary>
    public static void UpLevel()
    {
        Debug.Log("UpLevel");
        DataManager.CurrentLevel++;
        OnCurrentLevelChanged();
    }

    /// <summary>
    /// Unlocks the next level only when the current one is the highest unlocked; replaying an
    /// earlier level does nothing.
    /// </summary>
    public static void UpMaxLevel()
    {
        if (CurrentLevel == _maxLevel)
        {
            _maxLevel++;
            PlayerPrefs.SetInt(SAVENAME_CURRENT_LEVEL, _maxLevel);
        }
    }

    private static void OnCurrentLevelChanged()
    {
        if (_maxLevel < CurrentLevel)
        {
            _maxLevel = CurrentLevel;
            PlayerPrefs.SetInt(SAVENAME_CURRENT_LEVEL, _maxLevel);
        }
    }

    /// <summary>
    /// CSV rows keyed by row name. _dictGeneral is loaded once and cached, while the level tables
    /// are rebuilt on each LoadLevelData call.
    /// </summary>
    static Dictionary<string, string[]> _dictLevel;
    static Dictionary<int, LevelData> _dictLevelData;

    static Dictionary<string, string[]> _dictGeneral;

    public static void LoadLevelData()
    {
        _dictLevelData = new Dictionary<int, LevelData>();

        var mytextAssets = Resources.Load("Data/level_data") as TextAsset;

        _dictLevel = MyClasses.MyCSV.DeserializeByRowAndRowName(mytextAssets.text, false);

        // Rows must be named 1, 2, 3 and so on with no gaps: the loop looks up each number up to
        // the row count, and a missing name throws.
        for (int i = 1; i <= _dictLevel.Count; i++)
        {
            string[] arrStr = _dictLevel[i.ToString()];

            // Rows with no columns are skipped, so GetLevelData returns null for them. Otherwise
            // the first three columns are parsed as star times, and float.Parse throws on text it
            // cannot read.
            if (arrStr.Length > 0)
            {
                LevelData levelData = new LevelData();
                levelData.Level = i;
                levelData.Time1Star = float.Parse(arrStr[0]);
                levelData.Time2Star = float.Parse(arrStr[1]);
                levelData.Time3Star = float.Parse(arrStr[2]);

                _dictLevelData[i] = levelData;
            }
        }

        if (_dictGeneral == null)
        {
            var mytextAssets2 = Resources.Load("Data/general") as TextAsset;

            _dictGeneral = MyClasses.MyCSV.DeserializeByRowAndRowName(mytextAssets2.text, false);
        }
    }

    /// <summary>
    /// Returns null for levels without a parsed row. LoadLevelData must have run first, or the
    /// dictionary is null.
    /// </summary>
    public static LevelData GetLevelData(int level)
    {
        if (_dictLevelData.ContainsKey(level))
        {
            return _dictLevelData[level];
        }
        return null;
    }

    /// <summary>
    /// Appends into stateData.ListPiles at the same index rather than replacing. It expects a
    /// freshly built GameStateData with at least piles.Count entries; the constructor provides
    /// seven.
    /// </summary>
    public static void SavePileData(GameStateData stateData, List<CardPile> piles)
    {
        for (int i = 0; i < piles.Count; i++)
        {
            CardPile pile = piles[i];
            for (int j = 0; j < pile.ListCards.Count; j++)
            {
                CardData cardData = new CardData();
                cardData.ID = pile.ListCards[j].CardID;
                cardData.IsBack = pile.ListCards[j].IsBack;
                stateData.ListPiles[i].ListCards.Add(cardData);
            }
        }
    }

    /// <summary>
    /// Stores only each foundation's top card, always face up. Empty foundations keep the default
    /// entry made by the GameStateData constructor, and position i must already exist.
    /// </summary>
    public static void SaveFoundationPile(GameStateData stateData, List<FoundationPile> foundationPiles)
    {
        for (int i = 0; i < foundationPiles.Count; i++)
        {
            FoundationPile pile = foundationPiles[i];
            if (pile.LastCard != null)
            {
                CardData lastCard = new CardData();
                lastCard.ID = pile.LastCard.CardID;
                lastCard.IsBack = false;

                FoundationPileData fPile = new FoundationPileData();
                fPile.Index = i;
                fPile.LastCard = lastCard;

                stateData.ListFoundationPile[i] = fPile;
            }
        }
    }

    public static void SaveListCardsOutDeck(GameStateData stateData, List<int> cards)
    {
        Debug.Log("SaveListCardsOutDeck size: " + cards.Count);
        for (int i = 0; i < cards.Count; i++)
        {
            Debug.Log("SaveListCardsOutDeck id: " + cards[i]);
            stateData.ListCardOutDeckIDs.Add(cards[i]);
        }
    }

    /// <summary>
    /// Stack enumeration runs from top to bottom, so element 0 of the saved list is the card on
    /// top; the undo stack below is saved in the same order.
    /// </summary>
    public static void SaveListCardsInDeck(GameStateData stateData, Stack<int> cards)
    {
        stateData.ListCardInDeckIDs = cards.ToList<int>();
        Debug.Log("Card size: " + cards.Count);
    }

    public static void SaveTimeMove(GameStateData stateData, float time, int moves)
    {
        stateData.Time = time;
        stateData.Moves = moves;
    }

    public static void SaveStackUndo(GameStateData stateData, Stack<UndoData> undoDatas)
    {
        stateData.ListUndo = undoDatas.ToList<UndoData>();
    }

    /// <summary>
    /// Stamps the current level, mode and play date onto the snapshot, then stores it as JSON under
    /// one key, overwriting any earlier save. The same JSON is also returned.
    /// </summary>
    public static string SaveGameState(GameStateData stateData)
    {
        stateData.CurrentLevel = DataManager.CurrentLevel;
        stateData.GameMode = DataManager.GameMode;
        stateData.CurrentDay = DateTimePlay.Day;
        stateData.CurrentMonth = DateTimePlay.Month;
        stateData.CurrentYear = DateTimePlay.Year;

        string jsonData = JsonUtility.ToJson(stateData);
        PlayerPrefs.SetString(SAVENAME_GAME_STATE, jsonData);
        return jsonData;
    }

    /// <summary>
    /// A non-empty argument is parsed instead of the stored save. With neither, it returns null,
    /// which is also the result after ResetGameState writes an empty string.
    /// </summary>
    public static GameStateData GetGameState(string data = "")
    {
        if (data != string.Empty)
        {
            return JsonUtility.FromJson<GameStateData>(data);
        }

        string jsonData = PlayerPrefs.GetString(SAVENAME_GAME_STATE, string.Empty);
        if (jsonData != string.Empty)
        {
            return JsonUtility.FromJson<GameStateData>(jsonData);
        }
        return null;
    }

    public static void ResetGameState()
    {
        PlayerPrefs.SetString(SAVENAME_GAME_STATE, string.Empty);
    }

    public static void SetBackgroundTheme(int index)
    {
        PlayerPrefs.SetInt(SAVENAME_THEME_BACKGROUND, index);
    }

    public static int GetBackgroundTheme()
    {
        return PlayerPrefs.GetInt(SAVENAME_THEME_BACKGROUND, 1);
    }

    public static void SetCardBackTheme(int index)
    {
        PlayerPrefs.SetInt(SAVENAME_THEME_CARDBACK, index);
    }

    public static int GetCardBackTheme()
    {
        return PlayerPrefs.GetInt(SAVENAME_THEME_CARDBACK, 1);
    }

    public static void SetFrontTheme(int index)
    {
        PlayerPrefs.SetInt(SAVENAME_THEME_FRONT, index);
    }

    public static int GetFrontTheme()
    {
        return PlayerPrefs.GetInt(SAVENAME_THEME_FRONT, 1);
    }

    /// <summary>
    /// Records today only once; the DAY key's -1 default marks the first day as never set.
    /// </summary>
    public static void SetFirstDay()
    {
        int savedDay = PlayerPrefs.GetInt(SAVENAME_FIRST_DAY + "DAY", -1);
        if (savedDay == -1)
        {
            PlayerPrefs.SetInt(SAVENAME_FIRST_DAY + "DAY", DateTime.Now.Day);
            PlayerPrefs.SetInt(SAVENAME_FIRST_DAY + "MONTH", DateTime.Now.Month);
            PlayerPrefs.SetInt(SAVENAME_FIRST_DAY + "YEAR", DateTime.Now.Year);
        }
    }

    /// <summary>
    /// Each missing part falls back to today's value, so before SetFirstDay has run this returns
    /// today.
    /// </summary>
    public static DateTime GetFirstDay()
    {
        int day = PlayerPrefs.GetInt(SAVENAME_FIRST_DAY + "DAY", DateTime.Now.Day);
        int month = PlayerPrefs.GetInt(SAVENAME_FIRST_DAY + "MONTH", DateTime.Now.Month);
        int year = PlayerPrefs.GetInt(SAVENAME_FIRST_DAY + "YEAR", DateTime.Now.Year);
        return new DateTime(year, month, day);
    }

    public static void SetMove3Card(bool isMove3Card)
    {
        PlayerPrefs.SetInt(SAVENAME_MOVE_3_CARD, (isMove3Card) ? 1 : 0);
    }

    public static bool GetMove3Card()
    {
        return PlayerPrefs.GetInt(SAVENAME_MOVE_3_CARD, 0) == 0 ? false : true;
    }

    public static void SetLastLevelPage(int page)
    {
        PlayerPrefs.SetInt(SAVENAME_LAST_LEVEL_PAGE, page);
    }

    public static int GetLastLevelPage()
    {
        return PlayerPrefs.GetInt(SAVENAME_LAST_LEVEL_PAGE, 0);
    }

    public static bool IsRated
    {
        get
        {
            return PlayerPrefs.GetInt("Rate", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("Rate", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Reads the first column of a named row in the general CSV. LoadLevelData must have run first,
    /// since _dictGeneral starts null.
    /// </summary>
    public static string RateURL
    {
        get
        {
            return _dictGeneral["rate_url_android"][0];
        }
    }

    public static string MoreGame
    {
        get
        {
            return _dictGeneral["more_game_url_android"][0];
        }
    }

    private static string _saveGameString = String.Empty;

    #endregion
}
