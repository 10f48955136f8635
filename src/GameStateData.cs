/*
 * Serializable snapshot of an unfinished game, filled by DataManager's Save* helpers and turned
 * into JSON by SaveGameState; every field is public so that JsonUtility includes it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CardData
{
    /// <summary>
    /// -1 is the default for a card slot that was never filled.
    /// </summary>
    public int ID = -1;
    public bool IsBack = false;
}

[Serializable]
public class FoundationPileData
{
    public int Index;
    public CardData LastCard;
}

[Serializable]
public class PileData
{
    public int Index;
    public List<CardData> ListCards;
    public PileData()
    {
        ListCards = new List<CardData>();
    }
}

[Serializable]
public class GameStateData
{
    public List<int> ListCardOutDeckIDs;
    public List<int> ListCardInDeckIDs;
    public List<PileData> ListPiles;
    public List<FoundationPileData> ListFoundationPile;

    public float Time;
    public int Moves;

    public List<UndoData> ListUndo;

    public int CurrentLevel;

    public DataManager.EGameMode GameMode;
    public int CurrentDay;
    public int CurrentMonth;
    public int CurrentYear;

    /// <summary>
    /// Creates seven pile entries and four foundation entries up front, because DataManager writes
    /// into them by index rather than adding entries. CurrentLevel -1 marks the snapshot as not yet
    /// stamped.
    /// </summary>
    public GameStateData()
    {
        ListUndo = new List<UndoData>();
        ListCardOutDeckIDs = new List<int>();
        ListCardInDeckIDs = new List<int>();
        ListPiles = new List<PileData>();
        ListFoundationPile = new List<FoundationPileData>();
        ListPiles.Add(new PileData());
        ListPiles.Add(new PileData());
        ListPiles.Add(new PileData());
        ListPiles.Add(new PileData());
        ListPiles.Add(new PileData());
        ListPiles.Add(new PileData());
        ListPiles.Add(new PileData());
        ListFoundationPile.Add(new FoundationPileData());
        ListFoundationPile.Add(new FoundationPileData());
        ListFoundationPile.Add(new FoundationPileData());
        ListFoundationPile.Add(new FoundationPileData());
        CurrentLevel = -1;
    }
}
