/*
 * Exercises the solitaire table end to end: each scene test boots the game through GameHarness,
 * deals level 1 in random mode, rewrites the open cards to fixed IDs so the legal moves are known,
 * and then taps, drags, draws and undoes while checking the scene's own lists. The helpers read
 * the scene's columns, foundations, stock and waste by private field name, and Table turns them
 * into one string so that an undo or a save and reload can be checked as string equality. The last
 * three tests call LogicHandler directly on cards and piles built from prefabs, with no dealt
 * game.
 */
using System.Collections.Generic;
using System.Linq;
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The card table (GameplayScene as the UI manager runs it) and LogicHandler's rules.
/// </summary>
public class CardTableTests
{
    // Card IDs: suit * 13 + number - 1, suits Spades, Clubs, Diamonds, Hearts.
    const int AceSpades = 0, TwoSpades = 1, SixSpades = 5, TenClubs = 22, TwoDiamonds = 27, TenDiamonds = 35;
    /// <summary>
    /// Worked example of the formula: the king of hearts is suit 3, number 13, so 3 * 13 + 13 - 1 =
    /// 51, and the five of clubs is 13 + 5 - 1 = 17.
    /// </summary>
    const int AceHearts = 39, TwoHearts = 40, FiveHearts = 43, NineHearts = 47, KingHearts = 51, FiveClubs = 17;

    #region helpers
    /// <summary>
    /// Boots, picks random mode and level 1, and allows 1.5 seconds before returning the scene,
    /// since the layout checks read positions straight after this call.
    /// </summary>
    static GameplayScene Deal()
    {
        GameHarness.Boot();
        GameHarness.Tap("Mid/ButtonRandom");
        GameHarness.Tap("Levels/Level (1)");
        GameHarness.Wait(1.5f);
        return GameHarness.Scene<GameplayScene>();
    }

    /// <summary>
    /// These lookups go by field name, so renaming a field in GameplayScene breaks them at run
    /// time, not at compile time.
    /// </summary>
    static List<CardPile> Piles(GameplayScene scene) => GameHarness.Get<List<CardPile>>(scene, "_listCardPiles");
    static List<FoundationPile> Foundations(GameplayScene scene) => GameHarness.Get<List<FoundationPile>>(scene, "_listFoundationPiles");
    /// <summary>
    /// The stock is a stack: Peek is the next card drawn, and ToArray lists cards from that next
    /// card down.
    /// </summary>
    static Stack<int> Stock(GameplayScene scene) => GameHarness.Get<Stack<int>>(scene, "_cardIDs");
    /// <summary>
    /// The last element of the waste is its top card, the one the draw tests expect to be
    /// touchable.
    /// </summary>
    static List<Card> Waste(GameplayScene scene) => GameHarness.Get<List<Card>>(scene, "_listCardOutDeck");

    // The open cards of the seven columns, left to right.
    static void SetTops(GameplayScene scene, params int[] ids)
    {
        for (int i = 0; i < ids.Length; i++)
        {
            // Only the ID of each column's top card changes; face, position and the cards beneath
            // stay as dealt. Fewer than seven IDs leave the remaining columns alone, while more
            // than seven would index past the seven piles.
            Piles(scene)[i].LastCard.CardID = ids[i];
        }
    }

    // Moves snap to whole pixels.
    static void Near(Vector3 expected, Vector3 actual)
    {
        // One unit of slack on x and y only; z is not compared.
        Assert.InRange(actual.x, expected.x - 1, expected.x + 1);
        Assert.InRange(actual.y, expected.y - 1, expected.y + 1);
    }

    static void TapCard(Card card)
    {
        Engine.Tap(card.gameObject);
        // The half-second wait lets a move or shake finish, so callers can check where the card
        // ended up.
        GameHarness.Wait(0.5f);
    }

    static void Act(string path)
    {
        GameHarness.Tap(path);
        GameHarness.Wait(0.5f);
    }

    /// <summary>
    /// This path is the portrait deck. The landscape scene taps CardDeckContainer/CardDeck instead,
    /// so this helper does not work there.
    /// </summary>
    static void DrawStock() => Act("FoundationContainer/CardDeck");

    // Columns (id and face), foundations, waste and stock in order.
    static string Table(GameplayScene scene)
    {
        // Face-down cards get a "b" prefix. For example, a column with a face-down 22 under an
        // open 43 reads "b22,43", so an undo that fails to turn a card back down changes the
        // string.
        var piles = Piles(scene).Select(p => string.Join(",", p.ListCards.Select(c => (c.IsBack ? "b" : "") + c.CardID)));
        // Only the top card of each foundation is recorded, or "-" when the foundation is empty.
        var foundations = Foundations(scene).Select(f => f.ListCards.Count == 0 ? "-" : f.LastCard.CardID.ToString());
        // Waste is listed bottom to top and stock from the next draw down, so both the contents
        // and the draw order take part in comparisons.
        return string.Join("|", piles) + " F:" + string.Join(",", foundations)
            + " W:" + string.Join(",", Waste(scene).Select(c => c.CardID)) + " S:" + string.Join(",", Stock(scene));
    }

    static Card NewCard(int id, bool isBack = false)
    {
        // The card is instantiated from the prefab with no parent pile; callers place it with
        // NewPile or pass it to LogicHandler loose.
        Card card = Object.Instantiate(Resources.Load<GameObject>("Prefabs/GamePlayScene/Card")).GetComponent<Card>();
        card.CardID = id;
        card.IsBack = isBack;
        return card;
    }

    static CardPile NewPile(int index, params Card[] cards)
    {
        CardPile pile = Object.Instantiate(Resources.Load<GameObject>("Prefabs/GamePlayScene/CardPile")).GetComponent<CardPile>();
        pile.PileIndex = index;
        foreach (Card card in cards)
        {
            // Cards are added in argument order, so the last argument becomes LastCard, the open
            // end of the column.
            pile.AddCard(card);
        }
        return pile;
    }
    #endregion

    [Fact]
    public void DealLaysOutTwentyEightCardsOneFaceUpPerColumnUnderTheFoundations()
    {
        GameplayScene scene = Deal();
        List<CardPile> piles = Piles(scene);

        // Seeding the set with the 24 stock IDs and adding the 28 column cards must give 52
        // distinct IDs, which proves no card was dealt twice.
        var ids = new HashSet<int>(Stock(scene));
        for (int i = 0; i < 7; i++)
        {
            List<Card> cards = piles[i].ListCards;
            Assert.Equal(i + 1, cards.Count);
            Assert.All(cards.Take(i), c => Assert.True(c.IsBack));
            Assert.False(cards[i].IsBack);
            Assert.True(cards[i].gameObject.activeInHierarchy);
            // Each column sits in its seventh of the screen, each card lower than the one before.
            Assert.Equal(i, (int)(piles[i].transform.position.x / (1080 / 7)));
            for (int j = 1; j <= i; j++)
            {
                // Each deeper card must have a smaller y, meaning it is drawn lower on screen.
                Assert.True(cards[j].transform.position.y < cards[j - 1].transform.position.y);
            }
            cards.ForEach(c => ids.Add(c.CardID));
        }
        Assert.Equal(24, Stock(scene).Count);
        Assert.Equal(52, ids.Count);

        List<FoundationPile> foundations = Foundations(scene);
        for (int i = 0; i < 4; i++)
        {
            // Each of the four foundations lines up with one of the first four columns, to one
            // decimal place.
            Assert.Equal(piles[i].transform.position.x, foundations[i].transform.position.x, 1);
            // Each foundation sits at least one card height above its column.
            Assert.True(foundations[i].transform.position.y - piles[i].transform.position.y >= GameController.Instance.CardSize.y);
        }
        // While the stock holds cards the deck shows "back_1"; the stock test expects "recycle"
        // once it is empty.
        Assert.Equal("back_1", GameHarness.Find("FoundationContainer/CardDeck").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void TapMovesToAFoundationOrAColumnAndAWrongTapShakes()
    {
        GameplayScene scene = Deal();
        List<CardPile> piles = Piles(scene);
        // With these tops the ace of spades can go to a foundation and the five of hearts can go
        // onto the six of spades. The ten of diamonds has no black jack and no foundation to go
        // to, so tapping it must only shake.
        SetTops(scene, AceSpades, KingHearts, SixSpades, FiveHearts, TenDiamonds, TenClubs, TwoDiamonds);

        Card ten = piles[4].LastCard;
        Vector3 start = ten.transform.localPosition;
        Engine.Tap(ten.gameObject);
        // One frame after the tap the card is already off its spot; after half a second it is back
        // and still in column 4.
        Engine.Frame();
        Assert.NotEqual(start, ten.transform.localPosition);
        GameHarness.Wait(0.5f);
        Assert.Equal(start, ten.transform.localPosition);
        Assert.Same(ten, piles[4].LastCard);

        Card ace = piles[0].LastCard;
        TapCard(ace);
        // Column 0 held a single card at the deal, so moving the ace empties it.
        Assert.Empty(piles[0].ListCards);
        Assert.Same(ace, Foundations(scene)[0].LastCard);
        Near(Foundations(scene)[0].transform.position, ace.transform.position);

        Card five = piles[3].LastCard;
        // Column 3 has four cards, so index 2 is the face-down card under the five, which the move
        // must turn up.
        Card under = piles[3].ListCards[2];
        Engine.Tap(five.gameObject);
        GameHarness.Wait(0.3f);
        // A card landing with nothing on it flashes.
        Assert.True(five.transform.Find("Effect").gameObject.activeSelf);
        GameHarness.Wait(0.3f);
        Assert.Same(five, piles[2].LastCard);
        Assert.False(under.IsBack);
        // Two legal moves were made, so the counter reads 2; the shake did not count.
        Assert.Equal("Moves: 2", GameHarness.Find("TopBar/TxtMoves").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void DragDropsOnTheColumnUnderThePointerOrGoesBack()
    {
        GameplayScene scene = Deal();
        List<CardPile> piles = Piles(scene);
        // A two of spades replaces the ace so that column 0's top cannot take the ten of diamonds,
        // which makes the second drag an illegal drop.
        SetTops(scene, TwoSpades, KingHearts, SixSpades, FiveHearts, TenDiamonds, TenClubs, TwoDiamonds);

        Card five = piles[3].LastCard;
        Vector3 target = piles[2].LastCard.transform.position;
        Engine.Drag(five.gameObject, new Vector2(target.x, target.y - 60));
        GameHarness.Wait(0.5f);
        Assert.Same(five, piles[2].LastCard);
        // The dropped card lands one card spacing below the card it now covers.
        Near(target - new Vector3(0, GameplayScene._cardSpacingY), five.transform.position);

        Card ten = piles[4].LastCard;
        Vector3 home = ten.transform.position;
        Transform parent = ten.transform.parent;
        target = piles[0].LastCard.transform.position;
        Engine.Drag(ten.gameObject, new Vector2(target.x + 30, target.y - 60));
        GameHarness.Wait(0.5f);
        // After an illegal drop the card returns to its own column, parent and position.
        Assert.Same(ten, piles[4].LastCard);
        Assert.Same(parent, ten.transform.parent);
        Near(home, ten.transform.position);

        // A waste card dragged onto a column goes back to its slot on undo.
        Stock(scene).Pop();
        Stock(scene).Push(NineHearts);
        DrawStock();
        Card nine = Waste(scene).Last();
        home = nine.transform.position;
        target = piles[5].LastCard.transform.position;
        Engine.Drag(nine.gameObject, new Vector2(target.x, target.y - 60));
        GameHarness.Wait(0.5f);
        Assert.Same(nine, piles[5].LastCard);
        Act("MenuBar/BtnUndo");
        // Undo returns the card to the exact waste slot it was dragged from.
        Near(home, nine.transform.position);
    }

    [Fact]
    public void StockDrawsOneOrThreeAndRecyclesTheWaste()
    {
        GameplayScene scene = Deal();
        // order[0] is the first card drawn, because ToArray on the stack starts from the top.
        int[] order = Stock(scene).ToArray();

        DrawStock();
        Assert.Equal(new[] { order[0] }, Waste(scene).Select(c => c.CardID));
        Assert.Equal(23, Stock(scene).Count);

        DataManager.IsMove3Card = true;
        DrawStock();
        // After one single draw and one three-card draw the waste holds the first four cards in
        // draw order.
        Assert.Equal(order.Take(4), Waste(scene).Select(c => c.CardID));
        Assert.True(Waste(scene).Last().AllowTouch);
        // Only the waste's top card takes touches; the cards under it do not.
        Assert.False(Waste(scene)[2].AllowTouch);

        // 20 cards remain here, which take six draws of three and a last draw of two, leaving 24
        // in the waste.
        while (Stock(scene).Count > 0)
        {
            DrawStock();
        }
        Assert.Equal(24, Waste(scene).Count);
        var deck = GameHarness.Find("FoundationContainer/CardDeck").GetComponent<UnityEngine.UI.Image>();
        Assert.Equal("recycle", deck.sprite.name);

        DrawStock();
        Assert.Empty(Waste(scene));
        // Drawing from an empty stock recycles: the waste empties and the stock returns in its
        // original draw order.
        Assert.Equal(order, Stock(scene).ToArray());
        Assert.Equal("back_1", deck.sprite.name);
    }

    [Fact]
    public void UndoPutsBackDrawsAndTheRecycle()
    {
        GameplayScene scene = Deal();
        string dealt = Table(scene);

        DrawStock();
        Act("MenuBar/BtnUndo");
        Assert.Equal(dealt, Table(scene));

        DataManager.IsMove3Card = true;
        DrawStock();
        Assert.Equal(3, Waste(scene).Count);
        Act("MenuBar/BtnUndo");
        Assert.Equal(dealt, Table(scene));

        // Eight three-card draws use up all 24 stock cards, so the next draw is a recycle.
        for (int i = 0; i < 8; i++)
        {
            DrawStock();
        }
        string drawn = Table(scene);
        DrawStock();
        Assert.Equal(24, Stock(scene).Count);
        Act("MenuBar/BtnUndo");
        Assert.Equal(drawn, Table(scene));
        Assert.Empty(Stock(scene));
        // Undoing the recycle restores the full waste and an empty stock, and its top card can be
        // touched again.
        Assert.True(Waste(scene).Last().AllowTouch);

        // Three-card draws from a stock of two take one undo a card, and the draw before them stays.
        DrawStock();
        DataManager.IsMove3Card = false;
        DrawStock();
        DataManager.IsMove3Card = true;
        while (Stock(scene).Count > 2)
        {
            DrawStock();
        }
        string two = Table(scene);
        DrawStock();
        // The last draw takes only two cards but records one undo step per card, so two undos
        // restore the position with two cards left in the stock.
        Act("MenuBar/BtnUndo");
        Act("MenuBar/BtnUndo");
        Assert.Equal(two, Table(scene));
        Act("MenuBar/BtnUndo");
        // The third undo reverses the earlier three-card draw, giving back three cards: 2 + 3 = 5.
        Assert.Equal(5, Stock(scene).Count);
    }

    [Fact]
    public void UndoPutsBackMovesToFoundationsAndColumns()
    {
        GameplayScene scene = Deal();
        List<CardPile> piles = Piles(scene);
        SetTops(scene, AceSpades, KingHearts, SixSpades, FiveHearts, TenDiamonds, TenClubs, TwoDiamonds);
        string before = Table(scene);

        // Column to foundation.
        TapCard(piles[0].LastCard);
        Act("MenuBar/BtnUndo");
        Assert.Equal(before, Table(scene));
        // The ace was alone in column 0, so after undo it sits exactly at the pile's position.
        Near(piles[0].transform.position, piles[0].LastCard.transform.position);

        // Column to column: the card turned up by the move turns down again.
        TapCard(piles[3].LastCard);
        // The card under the moved five is now face up; the Table comparison after undo checks
        // that it is face down again.
        Assert.False(piles[3].LastCard.IsBack);
        Act("MenuBar/BtnUndo");
        Assert.Equal(before, Table(scene));

        // Waste to column.
        Stock(scene).Pop();
        Stock(scene).Push(NineHearts);
        DrawStock();
        before = Table(scene);
        // The waste holds only the drawn nine, so index 0 is its top card.
        TapCard(Waste(scene)[0]);
        Assert.Equal(NineHearts, piles[5].LastCard.CardID);
        Assert.Empty(Waste(scene));
        Act("MenuBar/BtnUndo");
        Assert.Equal(before, Table(scene));
        Assert.Equal(TenClubs, piles[5].LastCard.CardID);
    }

    [Fact]
    public void HintFliesACopyOfTheMovableCard()
    {
        GameplayScene scene = Deal();
        List<CardPile> piles = Piles(scene);
        // A five of clubs and a two of spades replace the usual tops, so the five no longer fits
        // on the black six and the two has no ace to join. That leaves the ace of spades as the
        // card the hint should show.
        SetTops(scene, AceSpades, KingHearts, SixSpades, FiveClubs, TenDiamonds, TenClubs, TwoSpades);
        Card ace = piles[0].LastCard;
        Vector3 home = ace.transform.position;

        GameHarness.Tap("MenuBar/BtnHint");
        GameHarness.Wait(0.6f);
        Transform mover = GameHarness.Find("CardMover").transform;
        // The hint adds its copy as the last child of CardMover, so the copy is read from there.
        Card copy = mover.GetChild(mover.childCount - 1).GetComponent<Card>();
        Assert.NotSame(ace, copy);
        Assert.True(MyUtilities.FindObject(copy.gameObject, "Hint").activeSelf);
        // The copy is already above the ace's home spot while the real ace has not moved.
        Assert.True(copy.transform.position.y > home.y);
        Assert.Equal(home, ace.transform.position);

        GameHarness.Wait(1f);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the copy
        // was destroyed after the hint.
        Assert.True(copy == null);
        Assert.Same(ace, piles[0].LastCard);
    }

    [Fact]
    public void APositionWithoutMovesShowsTheLosePopup()
    {
        GameplayScene scene = Deal();
        DataManager.IsMove3Card = true;
        while (Stock(scene).Count > 0)
        {
            DrawStock();
        }
        // Nothing can move: every open card is a two of spades and no foundation has an ace.
        foreach (CardPile pile in Piles(scene))
        {
            // Only open cards are rewritten; face-down cards keep their IDs, but no open or waste
            // card can move while every one is a two of spades and no foundation holds an ace.
            pile.ListCards.Where(c => !c.IsBack).ToList().ForEach(c => c.CardID = TwoSpades);
        }
        Waste(scene).ForEach(c => c.CardID = TwoSpades);

        GameHarness.Tap("MenuBar/BtnHint");
        // No wait follows the tap, so the lose popup appears within the hint tap itself.
        Assert.NotNull(GameHarness.Find("Continue"));
    }

    [Fact]
    public void KeyWShowsTheWinEffectAndATapShowsTheResult()
    {
        Deal();
        Engine.PressKey(KeyCode.W);
        GameObject canvas = MyUGUIManager.Instance.Canvas.gameObject;
        // At least one of the effects Anim_1 to Anim_10 runs, and the star for level 1 is already
        // stored before the panel is tapped.
        Assert.Contains(Enumerable.Range(1, 10), i => MyUtilities.FindObject(canvas, "Anim_" + i).activeSelf);
        Assert.True(GameHarness.Find("PanelClick").activeSelf);
        Assert.True(DataManager.GetLevelStar(1) > 0);

        GameHarness.Tap("PanelClick");
        // Tapping the panel stops every effect and opens the result with Next and BestTime.
        Assert.DoesNotContain(Enumerable.Range(1, 10), i => MyUtilities.FindObject(canvas, "Anim_" + i).activeSelf);
        Assert.NotNull(GameHarness.Find("Next"));
        Assert.NotNull(GameHarness.Find("BestTime"));
    }

    [Fact]
    public void AGameLeftByBackOrByQuittingComesBackAsItWas()
    {
        GameplayScene scene = Deal();
        SetTops(scene, AceSpades, KingHearts, SixSpades, FiveHearts, TenDiamonds, TenClubs, TwoDiamonds);
        TapCard(Piles(scene)[0].LastCard);
        TapCard(Piles(scene)[3].LastCard);
        DrawStock();
        DrawStock();
        string played = Table(scene);

        GameHarness.Tap("TopBar/ButtonBack");
        Assert.IsType<SelectLevelScene>(MyUGUIManager.Instance.CurrentScene);
        Act("Levels/Level (1)");
        Assert.Equal(played, Table(GameHarness.Scene<GameplayScene>()));
        // Two moves plus two stock draws give 4, so draws count as moves.
        Assert.Equal("Moves: 4", GameHarness.Find("TopBar/TxtMoves").GetComponent<UnityEngine.UI.Text>().text);

        GameHarness.Restart();
        GameHarness.Tap("Mid/ButtonRandom");
        Act("Levels/Level (1)");
        scene = GameHarness.Scene<GameplayScene>();
        Assert.Equal(played, Table(scene));
        // The stock draws in the saved order.
        int next = Stock(scene).Peek();
        DrawStock();
        Assert.Equal(next, Waste(scene).Last().CardID);

        // A game in the landscape view is saved too, on focus loss as on quitting.
        GameHarness.Restart();
        GameHarness.Tap("Bot/Dim/ButtonSetting");
        GameHarness.Tap("Rotate/Toggle");
        GameHarness.Tap("Close");
        // The rotate setting together with a landscape orientation and a 1920 by 1080 screen make
        // the level open the landscape scene.
        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Screen.width = 1920;
        Screen.height = 1080;
        GameHarness.Tap("Mid/ButtonRandom");
        Act("Levels/Level (1)");
        scene = GameHarness.Scene<GameplayScene>();
        Assert.Equal(ESceneID.GamePlaySceneLandscape, scene.ID);
        Act("CardDeckContainer/CardDeck");
        Engine.SendFocus(false);
        // Losing focus stores the game state at once, with the current move count.
        Assert.Equal(scene._moves, DataManager.GetGameState().Moves);
        Act("CardDeckContainer/CardDeck");
        // Undoing a recycle puts the waste back in the deck container, where it was drawn.
        while (Stock(scene).Count > 0)
        {
            Act("CardDeckContainer/CardDeck");
        }
        Vector3 top = Waste(scene).Last().transform.position;
        Vector3 bottom = Waste(scene).First().transform.position;
        Act("CardDeckContainer/CardDeck");
        Act("MenuBar/BtnUndo");
        // After undoing the recycle, the waste cards are children of the landscape deck container
        // again.
        Assert.Same(GameHarness.Find("CardDeckContainer").transform, Waste(scene).Last().transform.parent);
        Near(top, Waste(scene).Last().transform.position);
        Near(bottom, Waste(scene).First().transform.position);
        int moves = scene._moves;
        GameHarness.Restart();
        // Restart relies on the state saved while quitting, so the move count survives it.
        Assert.Equal(moves, DataManager.GetGameState().Moves);
    }

    [Fact]
    public void LogicHandlerColumnAndFoundationRules()
    {
        GameHarness.Boot();
        Card six = NewCard(SixSpades), fiveHearts = NewCard(FiveHearts), fiveClubs = NewCard(FiveClubs);
        // The first argument is the card being covered and the second is the moving card: one rank
        // lower in the other colour fits, the same colour or a reversed order does not.
        Assert.True(LogicHandler.IsRightMove(six, fiveHearts));
        Assert.False(LogicHandler.IsRightMove(six, fiveClubs));
        Assert.False(LogicHandler.IsRightMove(fiveHearts, six));
        // A null target is an empty column, which takes only a king.
        Assert.True(LogicHandler.IsRightMove(null, NewCard(KingHearts)));
        Assert.False(LogicHandler.IsRightMove(null, NewCard(TenClubs)));

        Card aceHearts = NewCard(AceHearts), twoHearts = NewCard(TwoHearts);
        // With the third argument true the target is a foundation: an empty one takes only an ace,
        // and a card must be the next rank of the same suit.
        Assert.True(LogicHandler.IsRightMove(null, aceHearts, true));
        Assert.False(LogicHandler.IsRightMove(null, twoHearts, true));
        Assert.True(LogicHandler.IsRightMove(aceHearts, twoHearts, true));
        Assert.False(LogicHandler.IsRightMove(aceHearts, NewCard(TwoDiamonds), true));
        // Only the open end of a column goes to a foundation, except when a hint looks ahead.
        NewPile(0, twoHearts, NewCard(SixSpades));
        Assert.False(LogicHandler.IsRightMove(aceHearts, twoHearts, true));
        Assert.True(LogicHandler.IsRightMove(aceHearts, twoHearts, true, true));
    }

    [Fact]
    public void LogicHandlerDealsFiftyTwoDistinctCards()
    {
        for (int i = 0; i < 20; i++)
        {
            var ids = new List<int>();
            LogicHandler.ShuffleNewCard(ids);
            // Each of the 20 shuffles must fill the empty list with exactly the IDs 0 to 51, once
            // each.
            Assert.Equal(Enumerable.Range(0, 52), ids.OrderBy(id => id));
        }
    }

    [Fact]
    public void LogicHandlerRecordsUndoDataForEachMove()
    {
        GameHarness.Boot();
        var stack = new Stack<UndoData>();
        Card hidden = NewCard(TenClubs, true), five = NewCard(FiveHearts);
        // Pile 2 holds a face-down ten under the five, so the five sits at index 1, and the six at
        // index 0 of pile 5 gives the five index 1 there too.
        CardPile from = NewPile(2, hidden, five), to = NewPile(5, NewCard(SixSpades));

        UndoData toPile = LogicHandler.MoveCardToPile(five, to, stack);
        Assert.Same(toPile, stack.Peek());
        Assert.Equal(UndoData.EPositionType.CardPile, toPile.OldPositionType);
        Assert.Equal((2, 1, 5, 1), (toPile.OldPile, toPile.OldCardPileIndex, toPile.CurrPile, toPile.CurrentCardPileIndex));
        // IsTopCardBack records that the uncovered card was face down, and the move itself has
        // turned it up.
        Assert.True(toPile.IsTopCardBack);
        Assert.False(hidden.IsBack);
        Assert.Same(five, to.LastCard);

        FoundationPile foundation = Object.Instantiate(Resources.Load<GameObject>("Prefabs/GamePlayScene/FoundationPile")).GetComponent<FoundationPile>();
        foundation.FoundationPileIndex = 3;
        Card ace = NewCard(AceHearts);
        UndoData fromWaste = LogicHandler.MoveCardToFoundationPile(ace, foundation, stack);
        // A card in no pile is recorded as coming from the waste.
        Assert.Equal(UndoData.EPositionType.CardOutDeck, fromWaste.OldPositionType);
        Assert.Equal(UndoData.EPositionType.FoundationPile, fromWaste.CurrentPositionType);
        Assert.Equal(3, fromWaste.CurrFoundationPile);

        Card two = NewCard(TwoHearts);
        NewPile(4, NewCard(KingHearts, true), two);
        UndoData fromPile = LogicHandler.MoveCardToFoundationPile(two, foundation, stack);
        // The two sat at index 1 of pile 4 above a face-down king, so the record holds pile 4,
        // index 1 and a face-down card beneath.
        Assert.Equal((UndoData.EPositionType.CardPile, 4, 1, true), (fromPile.OldPositionType, fromPile.OldPile, fromPile.OldCardPileIndex, fromPile.IsTopCardBack));
        // Three moves pushed exactly three undo records.
        Assert.Equal(3, stack.Count);
        // Moving to a foundation detaches the card from its column, so PileContainer is null.
        Assert.Null(two.PileContainer);
        Assert.Same(two, foundation.LastCard);
    }
}
