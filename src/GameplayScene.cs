/*
 * Runs a solitaire table inside a UI scene. It builds a row of tableau piles (seven by default)
 * and four foundation piles, deals from a shuffled stack of card IDs, and moves pooled card
 * objects by tweening them between piles, the waste row and a top-level mover layer. Clicks, drags
 * and deck taps end in CheckCard or MoveCardOutDeck, which check moves through LogicHandler,
 * record UndoData on _stackUndo and, when the tween ends, reparent the card and re-run the hint
 * search, which also serves as the lose check. The scene lifecycle drives set-up: OnUGUIInit finds
 * objects and creates piles, OnUGUIVisible lays out and restores or deals, OnUGUIUpdate counts
 * time, and OnUGUIExit saves and removes listeners. Touch is gated by both the instance flag
 * _allowTouchCard and the static Card.IsAllowTouchCard, which the move paths clear while a tween
 * runs and restore when it ends.
 */
using DG.Tweening;
using MyClasses;
using MyClasses.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static DataManager;

public class GameplayScene : MyUGUIScene
{
    /// <summary>
    /// Vertical offset under a face-up card. LayoutGame overwrites this static value with 31% of
    /// the card height times the deck's lossy scale, so a 200-unit card at scale 1 gives 62; the
    /// initial 70 applies only until that runs.
    /// </summary>
    public static float _cardSpacingY = 70f;
    /// <summary>
    /// Multiplier applied to _cardSpacingY for stacked cards outside the portrait GamePlayScene,
    /// e.g. 62 * 0.5 = 31 units between cards.
    /// </summary>
    public static float _spacingYRatio = 0.5f;
    /// <summary>
    /// Offset placed under a face-down card, used only in the portrait GamePlayScene; LayoutGame
    /// does not recompute it.
    /// </summary>
    public static float _cardBackSpacingY = 50f;

    /// <summary>
    /// Number of tableau piles InitPiles creates. It is also the divisor that maps a drop's x
    /// position to a pile column, and DealCards puts i + 1 cards on pile i, so seven piles take 1 +
    /// 2 + ... + 7 = 28 cards from the stock.
    /// </summary>
    public int _totalCardPile = 7;
    /// <summary>
    /// Number of foundation piles InitPiles creates. CheckCard only tries foundation drops for
    /// columns 0 through 3, and LayoutGame reads _listCardPiles[i] for every foundation index, so
    /// there must be at least this many tableau piles.
    /// </summary>
    public int _totalFoundationPile = 4;

    /// <summary>
    /// Arguments pass straight to MyUGUIScene. All object lookup and state set-up happens later in
    /// OnUGUIInit, not here.
    /// </summary>
    public GameplayScene(ESceneID id, String prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f) : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {
    }

    #region prefabs & UI
    public GameObject _prefabfoundationPile;
    public GameObject _prefabcardPile;
    public GameObject _prefabcard;
    public GameObject _foundationContainer;
    public GameObject _cardPileContainer;
    /// <summary>
    /// Found only in landscape. When it stays null, waste cards are parented under
    /// _foundationContainer and GetCardOutDeckPosition switches to the portrait layout based on
    /// _cardInDeckPosition.
    /// </summary>
    public GameObject _cardDeckContainer;
    /// <summary>
    /// Layer that moving cards are reparented to so they draw above every pile. LayoutGame and
    /// HighLightHint move it to the last sibling to keep it on top.
    /// </summary>
    public GameObject _cardMover;
    public GameObject _topBar;
    /// <summary>
    /// Cup and calendar objects used only in the daily-challenge win sequence in DoWinGame.
    /// </summary>
    public GameObject _cupAnim;
    public GameObject _calendarPopup;
    public Text _txtTimes, _txtMoves, _txtHint, _txtLevel;
    public Image _imgBackground;
    public MyUGUIButton _buttonBack;
    public CardDeck _cardDeck;
    #endregion prefabs


    #region variables
    /// <summary>
    /// World position of the card when a click or drag began. CheckCard copies it into the
    /// UndoData's OldPosition, and Undo tweens the card back to it.
    /// </summary>
    private Vector3 _selectedCardPosition;
    /// <summary>
    /// Base position of the waste row. In portrait LayoutGame sets it in the deck's local space,
    /// 1.9 card widths left of the deck. In landscape it holds the deck's world position and is not
    /// read by GetCardOutDeckPosition, because a deck container exists.
    /// </summary>
    private Vector3 _cardInDeckPosition;
    private Vector2 _cardSize, _topBarSize;
    private Card _selectedCard, _currentHintCard;
    /// <summary>
    /// _isEndGame is set on lose, auto complete and win; while it is set SaveGameState writes
    /// nothing and OnApplicationQuit skips saving. _isWinGame stops Hint and is cleared again by
    /// Undo.
    /// </summary>
    private bool _allowTouchCard, _allowUndo, _allowHint, _isAutoCompleting, _isWinGame, _isEndGame, _isDidVisible, _isShowAd, _isAllowShowAutoComplete, _isAllowShowPopupLose, _isAllowBack;
    /// <summary>
    /// World y a dragged card's top edge must reach for CheckCard to treat the drop as aimed at the
    /// foundation row. It is set in LayoutGame.
    /// </summary>
    private float _foundationPileMinY;
    /// <summary>
    /// Round-robin index into _listFoundationSound, advanced after each foundation drop and wrapped
    /// to 0 at the end of the list.
    /// </summary>
    private int _currentFoundationSound;
    /// <summary>
    /// The stock. The top of the stack is the next card MoveCardOutDeck draws and the first one
    /// DealCards places.
    /// </summary>
    private Stack<int> _cardIDs;
    /// <summary>
    /// Waste card IDs kept in the same order as _listCardOutDeck. This ID list is what gets saved
    /// and what ResetCardDeck turns back into the stock.
    /// </summary>
    private List<int> _listCardOutDeckIDs;
    /// <summary>
    /// _listCardAnimations holds face-down deal proxies still in flight, so ResetGame can return
    /// them to the pool. _listHintCards holds the cards found by the last hint search; whether it
    /// is empty decides the deck hint and the lose check.
    /// </summary>
    private List<Card> _listCardAnimations, _listCardOutDeck, _listHintCards;
    private List<GameObject> _listEffectWin;
    /// <summary>
    /// Tweens of hint clones, kept so HideTextHint can finish and kill them early.
    /// </summary>
    private List<Tweener> _listHintAction;
    private List<String> _listFoundationSound;
    /// <summary>
    /// One entry per move. A three-card draw pushes three entries, which Undo removes together when
    /// the top one is marked IsMove3Card.
    /// </summary>
    private Stack<UndoData> _stackUndo;
    /// <summary>
    /// Transform a card is reparented to when its move into a tableau pile finishes. CheckCard sets
    /// it, and OnCardEndMove uses it and clears it.
    /// </summary>
    private Transform _lastCardOfPileParent;
    private MyUGUIButton _btnHint, _btnAutoComplete, _btnBack, _btnSetting, _btnPlay, _btnUndo, _btnPanelClick;
    private GameObject _currentEffectWin;
    private Text _txtDailyChallenge;
    #endregion variables

    #region game loop
    public int _moves;
    /// <summary>
    /// Elapsed seconds, added in OnUGUIUpdate only while GameController.IsAllowTime is true. It is
    /// compared with level thresholds for stars and saved with the game state.
    /// </summary>
    public float _currentTimes;
    #endregion

    /// <summary>
    /// Names of hint coroutines started through MyCoroutiner, so HideTextHint can stop any that are
    /// still waiting on their delay.
    /// </summary>
    protected List<string> _listCoroutines;

    /// <summary>
    /// These serialized lists are replaced with new empty lists in OnUGUIInit right before
    /// InitPiles, so the piles are always created in code.
    /// </summary>
    [SerializeField]
    protected List<CardPile> _listCardPiles;
    [SerializeField]
    protected List<FoundationPile> _listFoundationPiles;
    /// <summary>
    /// Flight time of each hint clone and the gap between hint start times, so successive hints
    /// play one after another.
    /// </summary>
    public float _highLightTime = 1.2f;
    public float _timeCardDeckMoveNormal = 0.3f, _timeMoveToPileNormal = 0.2f;

    /// <summary>
    /// Durations currently in use. AutoComplete cuts them to 30% of the normal values, e.g. 0.2 *
    /// 0.3 = 0.06 s per pile move, and ResetGame restores them.
    /// </summary>
    protected float _timeCardDeckMove = 0.3f, _timeMoveToPile = 0.2f;
    /// <summary>
    /// Default pool path. OnUGUIInit replaces it with GameController.CardPoolName before any card
    /// is taken from the pool.
    /// </summary>
    protected string _cardPoolName = "Prefabs/GamePlayScene/Card";
    /// <summary>
    /// Base name for hint coroutines; Hint appends digits to it so each started coroutine has its
    /// own name.
    /// </summary>
    private string hightLightCoroutine = "HighlightCoroutine";
    #region logic
    /// <summary>
    /// Creates tableau and foundation piles only when their lists are empty, so calling it again
    /// does not duplicate them. Each pile gets the card size and its index, which pile logic and
    /// undo data use to refer to it.
    /// </summary>
    private void InitPiles()
    {
        if (_listCardPiles.Count == 0)
        {
            for (int i = 0; i < _totalCardPile; i++)
            {
                GameObject pile = Instantiate(_prefabcardPile);
                // SetParent with worldPositionStays keeps the prefab's world transform, so scale
                // and local position are reset right after to sit inside the container.
                pile.transform.SetParent(_cardPileContainer.transform, true);
                pile.transform.localScale = Vector3.one;
                pile.transform.localPosition = Vector3.zero;
                pile.GetComponent<RectTransform>().sizeDelta = _cardSize;
                pile.GetComponent<CardPile>().PileIndex = i;
                _listCardPiles.Add(pile.GetComponent<CardPile>());
            }
        }


        if (_listFoundationPiles.Count == 0)
        {
            for (int i = 0; i < _totalFoundationPile; i++)
            {
                GameObject foundationPile = Instantiate(_prefabfoundationPile);
                foundationPile.transform.SetParent(_foundationContainer.transform, true);
                foundationPile.transform.localScale = Vector3.one;
                foundationPile.transform.localPosition = Vector3.zero;
                foundationPile.GetComponent<RectTransform>().sizeDelta = _cardSize;
                foundationPile.GetComponent<FoundationPile>().FoundationPileIndex = i;
                _listFoundationPiles.Add(foundationPile.GetComponent<FoundationPile>());
            }
        }
    }
    /// <summary>
    /// Places foundation piles and the deck relative to the tableau piles and derives the drop
    /// threshold and card spacing. It reads the piles' current positions, so it has to run after
    /// they exist and are laid out, which OnUGUIVisible and ShowWinningPopup do before loading or
    /// dealing.
    /// </summary>
    private void LayoutGame()
    {
        /// 1. Calculate Width and Height of card pile in portrait and landscape mode

        var backgroundPosition = Vector3.zero;

        // Do not cheat landscape. Do normal landscape
        if (!GameController.Instance.IsCheatLandscape && MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene)
        {
            // In portrait, foundation i takes the x of tableau pile i, so the foundations sit
            // above the first four columns. This is what lets CheckCard use a tableau column index
            // 0 to 3 directly as a foundation index.
            for (int i = 0; i < _listFoundationPiles.Count; i++)
            {
                var foundationPile = _listFoundationPiles[i];

                foundationPile.transform.localPosition = new Vector3(_listCardPiles[i].transform.localPosition.x, 0);
            }
        }

        // One card height below the first foundation's world y. With the foundation at y 900 and a
        // card height of 200 the threshold is 700; a dragged card centred at 620 has its top edge
        // at 720 and counts as a foundation drop.
        _foundationPileMinY = _listFoundationPiles[0].transform.position.y - _cardSize.y;

        /// 2. Card Deck and Foundation IN PORTRAIT
        /// Set size to fit 1 CardPile, position all at last CardPile
        _cardDeck.transform.localScale = Vector3.one;
        _cardDeck.GetComponent<RectTransform>().sizeDelta = GameController.Instance.CardSize;
        // In landscape the deck stays where the scene placed it, and its world position becomes
        // the waste base.
        if (GameController.Instance.IsCheatLandscape || MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlaySceneLandscape)
        {
            _cardInDeckPosition = _cardDeck.transform.position;
        }
        else
        {
            // In portrait the deck takes the last tableau column's x on the foundation row, and
            // the waste row starts 1.9 card widths to its left; with width 100 that is deck x
            // minus 190.
            backgroundPosition.x = _listCardPiles[_totalCardPile - 1].transform.localPosition.x;
            backgroundPosition.y = 0;
            _cardDeck.transform.localPosition = backgroundPosition;

            _cardInDeckPosition.y = backgroundPosition.y;
            _cardInDeckPosition = _cardDeck.transform.localPosition - new Vector3(_cardSize.x * 1.9f, 0);
        }

        /// 5. Card Mover on CanvasTop
        _cardMover.transform.SetAsLastSibling();
        // Move to last depth

        // spacing fixed
        _cardSpacingY = _cardSize.y * 0.31f * _cardDeck.transform.lossyScale.y;
    }
    /// <summary>
    /// Returns the table to an empty state without dealing: it clears flags, counters and labels,
    /// returns pooled cards through LogicHandler, and empties the undo stack, stock and waste IDs.
    /// DealCards, LoadGameState and the daily next-day path each call it before filling the table
    /// again.
    /// </summary>
    private void ResetGame()
    {
        _isAllowBack = true;
        // The full-screen click panel is brought to the top but hidden; ShowEffectWin shows it
        // later to catch the tap that continues to DoWinGame.
        _btnPanelClick.transform.SetAsLastSibling();
        _btnPanelClick.SetActive(false);
        DayCell.IsSetFromDate = false;
        // The timer stays stopped after a reset until the first card or deck interaction sets
        // IsAllowTime again.
        GameController.Instance.IsAllowTime = false;
        _isEndGame = false;
        _isWinGame = false;
        _isAllowShowAutoComplete = true;
        _isAllowShowPopupLose = true;
        DataManager.ResetGameState();
        GameController.Instance.UpdateScale();
        _moves = 0;
        _txtMoves.text = "Moves: 0";
        // Set time
        _currentTimes = 0;

        _cardDeck.ActiveNormalMode();
        _isAutoCompleting = false;
        // Restores the normal tween speed in case AutoComplete had shortened it.
        _timeCardDeckMove = _timeCardDeckMoveNormal;
        _timeMoveToPile = _timeMoveToPileNormal;
        _allowTouchCard = true;
        _selectedCard = null;

        _btnAutoComplete.SetActive(false);
        _btnHint.SetActive(true);

        // Pooled cards are handed back through LogicHandler while the lists still hold them; only
        // after that are the lists cleared.
        LogicHandler.ResetCardPile(_listCardPiles);
        LogicHandler.ResetFoundationPile(_listFoundationPiles);
        LogicHandler.ResetCardsOutDeck(_listCardOutDeck);
        LogicHandler.ResetChildFromMovers(_cardMover);
        LogicHandler.ResetCardAnimation(_listCardAnimations);

        _listCardOutDeck.Clear();
        _listCardAnimations.Clear();
        // Clear all undo
        _stackUndo.Clear();
        _cardIDs.Clear();
        _listCardOutDeckIDs.Clear();

        // Unlike LoadGameState, this also gives WinningDeal its own label.
        if (GameMode == EGameMode.RandomShuffle)
        {
            _txtLevel.text = "Level: " + CurrentLevel;
        }
        else if (GameMode == EGameMode.DailyChallenge)
        {
            _txtLevel.text = "Daily Challenge";
        }
        else if (GameMode == EGameMode.WinningDeal)
        {
            _txtLevel.text = "Winning Deal";
        }
        HideTextHint();
    }
    /// <summary>
    /// Builds a GameStateData from piles, foundations, stock, waste IDs, time, moves and the undo
    /// stack, and returns what DataManager.SaveGameState returns. After a win or an end of game it
    /// writes nothing and returns an empty string, so a finished table is not resumed. The callers
    /// here ignore the return value.
    /// </summary>
    private string SaveGameState()
    {
        if (_isEndGame || _isWinGame)
        {
            return string.Empty;
        }

        Debug.Log("string SaveGameState()");
        GameStateData data = new GameStateData();

        #region basic game state
        DataManager.SavePileData(data, _listCardPiles);

        DataManager.SaveFoundationPile(data, _listFoundationPiles);

        DataManager.SaveListCardsInDeck(data, _cardIDs);

        DataManager.SaveListCardsOutDeck(data, _listCardOutDeckIDs);

        DataManager.SaveTimeMove(data, _currentTimes, _moves); // Times need to read out

        DataManager.SaveStackUndo(data, _stackUndo);
        #endregion

        return DataManager.SaveGameState(data);
    }
    /// <summary>
    /// Restores a saved table or deals a new one. A non-empty DataManager.SaveGameString is used
    /// without checks. Otherwise the stored state is used only when it exists, has the same
    /// GameMode and, for RandomShuffle, the same level; any mismatch deals fresh cards. The rebuild
    /// runs inside a try block, and any exception resets the stored state and deals.
    /// </summary>
    private void LoadGameState()
    {
        _btnPanelClick.SetActive(false);
        GameController.Instance.IsNewGame = false;
        GameObject.SetActive(true);
        _isEndGame = false;

        Debug.Log("void LoadGameState()");
        // prioritize state for landscape/portrait
        GameStateData stateData;
        bool isLoadForLandscape = false;
        if (DataManager.SaveGameString != string.Empty)
        {
            stateData = GetGameState(DataManager.SaveGameString);
            DataManager.SaveGameString = string.Empty;
            isLoadForLandscape = true; // Already save this in DataManager.GameMode. No need to check last State data
        }
        else
        {
            stateData = GetGameState(string.Empty);
        }

        Card.IsAllowTouchCard = true;

        // If cannot load state data or daily challenger gamemode, create new game
        if (!isLoadForLandscape)
        {
            Debug.Log("if (!isLoadForLandscape)");
            if (GameMode == EGameMode.RandomShuffle)
            {
                _txtLevel.text = "Level: " + CurrentLevel;
            }
            else if (GameMode == EGameMode.DailyChallenge)
            {
                _txtLevel.text = "Daily Challenge";
            }
            else
            {
                _txtLevel.text = string.Empty;
            }

            if (stateData == null)
            {
                Debug.Log("State data null");
            }

            // Example: a saved RandomShuffle game at level 5 opened while CurrentLevel is 6 fails
            // the level check and a new deal starts.
            if (stateData == null || GameMode != stateData.GameMode || (GameMode == EGameMode.RandomShuffle && CurrentLevel != stateData.CurrentLevel))
            {
                DealCards();
                return;
            }
        }

        // If cannot load state data --> create new game
        if (stateData != null)
        {
            Debug.Log("if (stateData != null)");
            // This part is similar to Undo and Update piles position to equalize
            int totalCard = 0;

            // ResetGame empties _stackUndo and _cardIDs, so the loops below fill empty containers
            // rather than adding to old ones.
            ResetGame();

            try
            {
                _currentTimes = stateData.Time;
                // One less than saved because OnMove increments right after: a saved 12 becomes
                // 11, then shows as 12.
                _moves = stateData.Moves - 1;
                DataManager.DateTimePlay = new DateTime(stateData.CurrentYear, stateData.CurrentMonth, stateData.CurrentDay);

                OnTimes();
                OnMove();

                if (_stackUndo == null)
                {
                    _stackUndo = new Stack<UndoData>();
                }
                // Pushing from the last element to the first leaves ListUndo[0] on top, so the
                // saved list is read as top-first.
                for (int i = stateData.ListUndo.Count - 1; i >= 0; i--)
                {
                    _stackUndo.Push(stateData.ListUndo[i]);
                }
                #region Load all piles
                for (int i = 0; i < _listCardPiles.Count; i++)
                {
                    CardPile cardPile = _listCardPiles[i];
                    // Reads saved pile i for current pile i; a saved list shorter than the current
                    // piles throws and ends in the catch, which deals a new game.
                    PileData pileData = stateData.ListPiles[i];
                    Card prevCard = null;
                    Debug.Log("Total Cards: " + totalCard);
                    for (int index = 0; index < pileData.ListCards.Count; index++)
                    {
                        Card card = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
                        card.UpdateSize();
                        card.gameObject.SetActive(true);
                        card.AllowTouch = true;
                        card.CardID = pileData.ListCards[index].ID;
                        card.IsBack = pileData.ListCards[index].IsBack;
                        card.OnPointClick = OnCardClick;
                        card.OnDragCardDelegate = OnDragCard;
                        card.OnEndDragDelegate = OnEndDragCard;

                        // The first card is parented to the pile and each later card to the card
                        // before it, so moving a card carries every card stacked on it.
                        if (prevCard == null)
                        {
                            card.transform.SetParent(cardPile.transform, true);
                            card.transform.localPosition = Vector3.zero;
                            card.transform.localScale = Vector3.one;
                        }
                        else
                        {
                            card.transform.SetParent(prevCard.transform, true);
                            card.transform.localScale = Vector3.one;
                            // Portrait spaces by the previous card: 50 units under a face-down
                            // card, _cardSpacingY under a face-up one. Elsewhere a face-up card
                            // gets full spacing and a face-down one half, e.g. 62 and 31.
                            if (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene || !card.IsBack)
                            {
                                if (prevCard.IsBack && MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene)
                                {
                                    card.transform.position = prevCard.transform.position + new Vector3(0, -_cardBackSpacingY);
                                }
                                else
                                {
                                    card.transform.position = prevCard.transform.position + new Vector3(0, -_cardSpacingY);
                                }
                            }
                            else if (card.IsBack)
                            {
                                card.transform.position = prevCard.transform.position + new Vector3(0, -_cardSpacingY * _spacingYRatio);
                            }
                        }

                        cardPile.AddCard(card);
                        prevCard = card;
                    }

                    totalCard += cardPile.ListCards.Count;
                }

                // A saved table with no tableau cards at all is not restored; a new game is dealt
                // instead.
                if (totalCard == 0)
                {
                    Debug.Log("total card = 0");
                    DealCards();
                    return;
                }
                #endregion

                #region Load foundation piles
                for (int i = 0; i < _listFoundationPiles.Count; i++)
                {
                    FoundationPile foundationPile = _listFoundationPiles[i];
                    FoundationPileData pileData = stateData.ListFoundationPile[i];
                    // Spawn till the last card
                    var cardNumber = pileData.LastCard.ID % 13 + 1;
                    Debug.Log("LoadGameState: Foundation Pile: cardNumber: " + cardNumber);
                    for (; cardNumber > 0; cardNumber--)
                    {
                        Debug.Log("LoadGameState: Foundation Pile: Card ID: " + (pileData.LastCard.ID - cardNumber + 1));

                        Card card = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
                        card.CardID = pileData.LastCard.ID - cardNumber + 1;
                        card.gameObject.SetActive(true);
                        card.IsBack = false;
                        card.AllowTouch = false;
                        card.OnPointClick = OnCardClick;
                        card.OnDragCardDelegate = OnDragCard;
                        card.OnEndDragDelegate = OnEndDragCard;

                        card.transform.SetParent(foundationPile.transform, true);
                        card.transform.localScale = Vector3.one;
                        card.transform.localPosition = Vector3.zero;
                        card.transform.SetAsLastSibling();
                        card.UpdateSize();

                        foundationPile.AddCard(card);
                    }

                    // Update LastCard --> allow touch it
                    if (foundationPile.LastCard != null)
                    {
                        Debug.Log("Last Card: " + foundationPile.LastCard.CardID);
                        foundationPile.LastCard.transform.SetAsLastSibling();
                        foundationPile.LastCard.AllowTouch = true;
                    }
                }
                #endregion


                #region Update ListCardInDeckIDs
                // Reverse pushing leaves ListCardInDeckIDs[0] on top of the stock, drawn next.
                for (int i = stateData.ListCardInDeckIDs.Count - 1; i >= 0; i--)
                {
                    _cardIDs.Push(stateData.ListCardInDeckIDs[i]);
                }

                _cardDeck.UpdateCardBack();

                // An empty stock shows the deck in reset mode, so the next tap recycles the waste.
                if (_cardIDs.Count == 0)
                {
                    _cardDeck.ActiveResetMode();
                }
                #endregion

                #region Update ListCardOutDeckIDs
                for (int i = 0; i < stateData.ListCardOutDeckIDs.Count; i++)
                {
                    Card cardOutDeck = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
                    cardOutDeck.CardID = stateData.ListCardOutDeckIDs[i];
                    cardOutDeck.gameObject.SetActive(true);
                    cardOutDeck.IsBack = false;
                    cardOutDeck.AllowTouch = false;
                    cardOutDeck.OnPointClick = OnCardClick;
                    cardOutDeck.OnDragCardDelegate = OnDragCard;
                    cardOutDeck.OnEndDragDelegate = OnEndDragCard;
                    if (_cardDeckContainer == null)
                    {
                        cardOutDeck.transform.SetParent(_foundationContainer.transform, true);
                    }
                    else
                    {
                        cardOutDeck.transform.SetParent(_cardDeckContainer.transform, true);
                    }
                    cardOutDeck.transform.localScale = Vector3.one;
                    // Only the last three waste cards get distinct slots. With five saved IDs, i =
                    // 0..4 gives -2, -1, 0, 1, 2, clamped to 0, 0, 0, 1, 2.
                    int cardOutDeckIndex = i - stateData.ListCardOutDeckIDs.Count + 3;
                    cardOutDeck.CardOutDeckIndex = cardOutDeckIndex < 0 ? 0 : cardOutDeckIndex;
                    cardOutDeck.transform.localPosition = GetCardOutDeckPosition(cardOutDeck.CardOutDeckIndex);
                    cardOutDeck.UpdateSize();

                    _listCardOutDeck.Add(cardOutDeck);
                    _listCardOutDeckIDs.Add(cardOutDeck.CardID);
                }

                // Only the top waste card can be played.
                if (_listCardOutDeck.Count > 0)
                {
                    _listCardOutDeck[_listCardOutDeck.Count - 1].AllowTouch = true;
                }
                #endregion
            }
            catch { DataManager.ResetGameState(); DealCards(); }
        }
        // Reached only when the table was restored or the catch dealt; the earlier DealCards
        // returns skip this.
        UnLockOrientation();
    }
    /// <summary>
    /// Starts a new game. It resets the table, shuffles into _cardIDs and deals i + 1 cards to pile
    /// i with only the last one face up. Each real card is placed at once, but it gets its touch
    /// handlers only when a face-down proxy card, flying from the bottom centre of the screen,
    /// reaches it.
    /// </summary>
    private void DealCards()
    {
        _isShowAd = false;
        GameController.Instance.ShowAd();
        GameObject.SetActive(true);

        MySoundManager.Instance.PlayBGM("Sounds/bgm", true, 0f);

        GameController.Instance.IsNewGame = false;
        if (GameMode == EGameMode.DailyChallenge)
        {
            _txtDailyChallenge.gameObject.SetActive(true);
            _txtDailyChallenge.text = "Playing Daily Challenge " + DataManager.DateTimePlay.ToShortDateString();
        }
        else
        {
            _txtDailyChallenge.gameObject.SetActive(false);
        }

        HideTextHint();

        // Hints stay off until the first proxy lands; its callback turns them back on.
        _allowHint = false;
        ResetGame();

        Card.IsAllowTouchCard = true;
        _allowTouchCard = true;
        List<int> cardIDs = new List<int>();

        LogicHandler.ShuffleNewCard(cardIDs);
        // The top of the resulting stack is the first card placed in pile 0.
        _cardIDs = LogicHandler.ListToStack(cardIDs);

        MySoundManager.Instance.PlaySFX("Sounds/sfx_deal");

        _cardDeck.UpdateCardBack();
        for (int i = 0; i < _listCardPiles.Count; i++)
        {
            Card prevCard = null;

            for (int index = 0; index <= i; index++)
            {
                CardPile cardPile = _listCardPiles[i];
                Card card = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
                // Two pooled cards per dealt card: the real one placed in the pile and a proxy
                // used only for the flight.
                Card cardAnimation = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
                cardAnimation.ChangeCardBack();

                card.CardID = _cardIDs.Pop();

                #region set position
                if (prevCard == null)
                {
                    card.transform.SetParent(cardPile.transform, true);
                    card.transform.localPosition = Vector3.zero;
                    card.transform.localScale = Vector3.one;
                }
                else
                {
                    card.transform.SetParent(prevCard.transform, true);
                    card.transform.localScale = Vector3.one;
                    // The same spacing as LoadGameState in portrait; outside portrait every dealt
                    // card gets half spacing.
                    if (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene)
                    {
                        if (prevCard.IsBack)
                        {
                            card.transform.position = prevCard.transform.position + new Vector3(0, -_cardBackSpacingY);
                        }
                        else
                        {
                            card.transform.position = prevCard.transform.position + new Vector3(0, -_cardSpacingY);
                        }
                    }
                    else
                    {
                        card.transform.position = prevCard.transform.position + new Vector3(0, -_cardSpacingY * _spacingYRatio);
                    }
                }
                #endregion

                // Only the last card dealt to each pile faces up.
                if (index == i)
                {
                    card.IsBack = false;
                }
                else
                {
                    card.IsBack = true;
                }

                card.UpdateSize();
                cardPile.AddCard(card);

                // Update from
                prevCard = card;

                #region card animation
                _listCardAnimations.Add(cardAnimation);
                #region animation card
                cardAnimation.gameObject.SetActive(true);
                cardAnimation.IsBack = true;
                cardAnimation.ChangeCardBack();
                cardAnimation.transform.SetParent(_cardMover.transform, false);
                cardAnimation.transform.localScale = Vector3.one;
                cardAnimation.transform.position = new Vector3(Screen.width / 2, _cardSize.y / 2);
                cardAnimation.UpdateSize();
                #endregion
                // Flight time grows with pile and depth: 0.05 * index + 0.08 * i, so the top card
                // of pile 6 takes 0.3 + 0.48 = 0.78 s. On completion the proxy goes back to the
                // pool and out of _listCardAnimations.
                cardAnimation.transform.DOMove(card.transform.position, 0.05f * index + 0.08f * i, true).onComplete += () =>
                {
                    cardAnimation.gameObject.SetActive(false);
                    cardAnimation.Reset();
                    MyPoolManager.Instance.Return(cardAnimation.gameObject);
                    _listCardAnimations.Remove(cardAnimation);
                    card.UpdateSize();
                    card.gameObject.SetActive(true);
                    card.AllowTouch = true;
                    card.OnPointClick = OnCardClick;
                    card.OnDragCardDelegate = OnDragCard;
                    card.OnEndDragDelegate = OnEndDragCard;
                    _allowHint = true;
                };
                #endregion
            }
        }
    }
    /// <summary>
    /// Recycles the waste into the stock and does nothing when both are empty. It records a
    /// RefreshCardDeck undo entry holding a copy of the waste IDs, so Undo can rebuild the waste.
    /// The waste objects fly to the deck and return to the pool when they arrive, while the lists
    /// are cleared at once so a new draw does not see them.
    /// </summary>
    private void ResetCardDeck()
    {

        if (_listCardOutDeckIDs.Count == 0 && _cardIDs.Count == 0)
            return;

        Debug.Log("ResetCardDeck");
        // Init and add to undo
        UndoData undoData = new UndoData();
        undoData.CurrentPositionType = UndoData.EPositionType.RefreshCardDeck;
        undoData.ListCardOutDeck = new List<int>();
        undoData.ListCardOutDeck.AddRange(_listCardOutDeckIDs);
        _stackUndo.Push(undoData);

        _cardDeck.ActiveNormalMode();
        for (int i = 0; i < _listCardOutDeck.Count; i++)
        {
            Card card = _listCardOutDeck[i];
            card.IsBack = true;
            card.transform.DOMove(_cardDeck.transform.position, _timeCardDeckMove, true).onComplete += () =>
            {
                card.Reset();
                MyPoolManager.Instance.Return(card.gameObject);
            };
        }
        _listCardOutDeck.Clear();
        // The stock is rebuilt from the waste IDs before that list is cleared; the order comes
        // from LogicHandler.ListToStack with its second argument set.
        _cardIDs = LogicHandler.ListToStack(_listCardOutDeckIDs, true);
        _listCardOutDeckIDs.Clear();
    }
    /// <summary>
    /// Maps a waste slot to a position, with the slot clamped to 0..2. Portrait steps right from
    /// _cardInDeckPosition by 0.4 card width per slot, e.g. +0, +40, +80 for width 100. With a deck
    /// container it is local to the container: 1.5 card heights up and x = 0.5 width * (slot - 1),
    /// i.e. -50, 0, 50.
    /// </summary>
    private Vector3 GetCardOutDeckPosition(int index)
    {
        Vector3 position = Vector3.zero;
        /// Limit 3 card
        index = index > 2 ? 2 : index;
        index = index < 0 ? 0 : index;
        if (_cardDeckContainer == null)
        {
            position = _cardInDeckPosition;
            position.x = _cardInDeckPosition.x + _cardSize.x * 0.4f * index;
        }
        else
        {
            position.y = _cardSize.y * 1.5f;
            position.x = _cardSize.x * 0.5f * (index - 1);
        }
        return position;
    }
    /// <summary>
    /// Swaps the hint button for the auto-complete button, so the player can start it later; the
    /// popup data is not used.
    /// </summary>
    private void DontAutoComplete(object data)
    {
        _btnAutoComplete.SetActive(true);
        _btnHint.SetActive(false);
    }
    private void DoAutoComplete()
    {
        // Started without a name, so HideTextHint does not stop it.
        MyCoroutiner.Start(AutoComplete());
    }
    private void OnHintClick()
    {
        // Nếu chưa thua. Mà bấm hint trước khi hết turn thì tiếp tục chế độ lose
        _isAllowShowPopupLose = true;
        // Hint(false) clears current hints and shows new ones; if nothing is found and the stock
        // is empty it reaches DoLoseGame, which shows again now that the flag is set.
        Hint();
    }
    private void OnReplayGame()
    {
        _isShowAd = true;
        DealCards();
    }
    /// <summary>
    /// Stops the timer while the settings popup is open; both popup callbacks start it again.
    /// </summary>
    private void OnSettingClicked()
    {
        GameController.Instance.IsAllowTime = false;
        SettingPopup popup = (SettingPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.SettingPopup);
        popup.setData(() =>
        {
            GameController.Instance.IsAllowTime = true;
        }, () =>
        {
            GameController.Instance.IsAllowTime = true;
        });
    }
    private void OnThemeClicked()
    {
        Debug.Log("On Theme clicked");

        // Cycles 1..TotalTheme; with three themes, 3 wraps to 1.
        GameController.Instance.CurrentThemeIndex++;
        if (GameController.Instance.CurrentThemeIndex > GameController.Instance.TotalTheme)
        {
            GameController.Instance.CurrentThemeIndex = 1;
        }
        Debug.Log("ThemePath: " + GameController.Instance.ThemePath);

        // Card faces are refreshed in the tableau, on the top foundation card only and in the
        // waste, followed by the deck back and the background.
        for (int i = 0; i < _listCardPiles.Count; i++)
        {
            for (int j = 0; j < _listCardPiles[i].ListCards.Count; j++)
            {
                _listCardPiles[i].ListCards[j].OnCardIdChanged();
            }
        }

        for (int i = 0; i < _listFoundationPiles.Count; i++)
        {
            if (_listFoundationPiles[i].LastCard != null)
            {
                _listFoundationPiles[i].LastCard.OnCardIdChanged();
            }
        }

        for (int i = 0; i < _listCardOutDeck.Count; i++)
        {
            _listCardOutDeck[i].OnCardIdChanged();
        }

        _cardDeck.NormalImage.sprite = GameController.Instance.GetCardBack();

        ChangeBackground();
    }
    /// <summary>
    /// A tap on the full-screen panel while a win effect is showing hides it and continues to
    /// DoWinGame; at any other time it does nothing.
    /// </summary>
    private void OnCardMoverClicked()
    {
        Debug.Log("OnCardMoverClicked");
        if (_currentEffectWin != null && _currentEffectWin.activeSelf)
        {
            _btnPanelClick.SetActive(false);
            _currentEffectWin.SetActive(false);

            DoWinGame();
        }
    }
    #endregion logic

    #region delegate
    /// <summary>
    /// Tap-to-move. Any tap starts the timer and hides hints, even while touch is locked.
    /// Foundations are checked first, then tableau piles in index order, and the first legal target
    /// wins. A legal target goes to CheckCard with that index; an illegal one shakes the card.
    /// </summary>
    private void OnCardClick(PointerEventData eventData, Card selectedCard)
    {
        GameController.Instance.IsAllowTime = true;
        _txtDailyChallenge.gameObject.SetActive(false);
        HideTextHint();
        if (!_allowTouchCard)
        {
            return;
        }

        // Passed to CheckCard as checkFoundationPileOnly, which skips the height test. CheckCard
        // tries foundation newPileIndex first for indices 0 to 3, and that only succeeds when the
        // foundation loop here found the match; a tableau index then falls through to the pile
        // check.
        bool allowMove = true;
        bool isCanPutCard = false;
        int cardPileIndex = -1;

        // check is right move toward foundation pile
        // check foundation pile 1 card at a time
        for (int i = 0; i < _listFoundationPiles.Count; i++)
        {
            var foundationPile = _listFoundationPiles[i];
            if (LogicHandler.IsRightMove(foundationPile.LastCard, selectedCard, true))
            {
                cardPileIndex = i; // The destination
                isCanPutCard = true;
                break;
            }
        }

        if (cardPileIndex == -1)
        {
            // check is right move toward card pile
            for (int i = 0; i < _listCardPiles.Count; i++)
            {
                var cardPile = _listCardPiles[i];
                if (LogicHandler.IsRightMove(cardPile.LastCard, selectedCard, false))
                {
                    cardPileIndex = i;  // The destination
                    // cardPileIndex then means a pile index.
                    isCanPutCard = true;
                    break;
                }
            }
        }

        // If check YES
        if (isCanPutCard)
        {
            // Stops a running shake or move tween before the start position is recorded for undo.
            selectedCard.transform.DOKill();
            _selectedCardPosition = selectedCard.transform.position;
            selectedCard.OldParent = selectedCard.transform.parent;
            selectedCard.transform.SetParent(_cardMover.transform, true);
            selectedCard.transform.localScale = Vector3.one;
            // isMoveBack false: if CheckCard rejects the move, touch is simply re-enabled instead
            // of tweening the card back.
            CheckCard(selectedCard, cardPileIndex, allowMove, false);
        }
        // If check NO
        else
        {
            // Touch is locked for the 0.25 s shake and unlocked in its completion callback.
            _allowTouchCard = false;
            selectedCard.AllowTouch = false;
            MySoundManager.Instance.Vibrate();
            selectedCard.transform.DOShakePosition(0.25f, new Vector3(20, 0, 0), 20, -10).onComplete += () =>
            {
                MySoundManager.Instance.PlaySFX("Sounds/sfx_error");
                _allowTouchCard = true;
                selectedCard.AllowTouch = true;
                selectedCard = null;
            };
        }
    }
    /// <summary>
    /// The first drag event captures the card into _selectedCard, moves it to the mover layer and
    /// stores the offset between card and pointer. Later events move _selectedCard to the pointer
    /// plus that offset and record the pointer's screen position, which CheckCard uses to find the
    /// column. While _selectedCard is set, drag events from any card move it.
    /// </summary>
    private void OnDragCard(PointerEventData eventData, Card selectedCard)
    {
        GameController.Instance.IsAllowTime = true;
        _txtDailyChallenge.gameObject.SetActive(false);

        if (!_allowTouchCard)
            return;

        if (_selectedCard == null)
        {
            Debug.Log("OnDragCard");
            _selectedCard = selectedCard;
            _selectedCard.transform.DOKill();
            _selectedCardPosition = _selectedCard.transform.position;

            _selectedCard.OldParent = selectedCard.transform.parent;
            _selectedCard.transform.SetParent(_cardMover.transform, true);
            _selectedCard.transform.localScale = Vector3.one;

            Vector3 mousePointInSpace = eventData.position;
            // ScreenToWorldPoint needs a distance from the camera in z; the offset's z is zeroed
            // so cards stay on the canvas plane.
            mousePointInSpace.z = -250;

            Vector3 delta = _selectedCard.transform.position - (MyUGUIManager.Instance.Camera.ScreenToWorldPoint(mousePointInSpace));
            delta.z = 0;
            _selectedCard.TouchOffsetDistance = delta;
        }
        else if (_selectedCard != null)
        {
            Vector3 mousePointInSpace = eventData.position;
            mousePointInSpace.z = -250;

            Vector3 pointerPosition = MyUGUIManager.Instance.Camera.ScreenToWorldPoint(mousePointInSpace);
            pointerPosition.z = 0;
            _selectedCard.transform.position = pointerPosition + _selectedCard.TouchOffsetDistance;
            _selectedCard.PositionInCanvas = eventData.position;
        }
    }
    /// <summary>
    /// Ends a drag by letting CheckCard pick the target from the pointer column and the card's
    /// height, with the default move-back on failure.
    /// </summary>
    private void OnEndDragCard(BaseEventData eventData, Card selectedCard)
    {
        Debug.Log("OnEndDrag");
        GameController.Instance.IsAllowTime = true;
        _txtDailyChallenge.gameObject.SetActive(false);

        if (!_allowTouchCard)
            return;

        if (_selectedCard != selectedCard) Debug.Log("_selectedCard != selectedCard");
        if (_selectedCard == null) Debug.Log("_selectedCard == null");

        // OldParent is set only when a drag or tap captured the card and is cleared by
        // OnCardEndMove, so a drag that never captured a card stops here.
        if (selectedCard.OldParent == null)
            return;

        CheckCard(selectedCard);
    }

    private void OnMove()
    {
        _moves++;
        // Calling OnMove also clears hints through HideTextHint.
        _txtMoves.text = "Moves: " + _moves;
        HideTextHint();
    }
    private void OnTimes()
    {
        _txtTimes.text = "Times: " + GameUtilities.ConvertTime(_currentTimes);
    }
    /// <summary>
    /// Tapping the deck counts as a move even when it only recycles the waste. In three-card mode
    /// it calls MoveCardOutDeck three times, and each call returns early once the stock is empty.
    /// </summary>
    private void OnUpCardDeck(PointerEventData data)
    {
        GameController.Instance.IsAllowTime = true;
        _txtDailyChallenge.gameObject.SetActive(false);

        if (_listCardOutDeckIDs.Count == 0 && _cardIDs.Count == 0)
        {
            return;
        }

        OnMove();

        if (_cardIDs.Count == 0)
        {
            Debug.Log("OnUpCardDeck: _cardIDs.Count == 0");
            ResetCardDeck();
        }
        else
        {
            // Each draw pulls one card and records its own undo step, so a three-card draw is
            // three single draws. They are undone together only when all three come out.
            bool isMove3Card = DataManager.IsMove3Card && _cardIDs.Count >= 3;
            // With two cards left isMove3Card is false: two cards come out as separate undo steps
            // and the third call returns early.
            MoveCardOutDeck(isMove3Card);
            // Move 1 then by auto, we still need to move 1 each times
            if (DataManager.IsMove3Card)
            {
                MoveCardOutDeck(isMove3Card);
                MoveCardOutDeck(isMove3Card);
            }
        }
    }
    #region Orientation
    // Lock orientation when sharing or receiving card. Crash the game if open 2 game !
    private void LockOrientation()
    {
        DataManager.IsAllowRotate = MySoundManager.Instance.IsEnableRotate; // SAVE THIS
        MySoundManager.Instance.IsEnableRotate = false;
        switch (Input.deviceOrientation)
        {
            case DeviceOrientation.LandscapeLeft:
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                break;
            case DeviceOrientation.LandscapeRight:
                Screen.orientation = ScreenOrientation.LandscapeRight;
                break;
            case DeviceOrientation.Portrait:
                Screen.orientation = ScreenOrientation.Portrait;
                break;
            case DeviceOrientation.PortraitUpsideDown:
                Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                break;
            default:
                Screen.orientation = ScreenOrientation.AutoRotation;
                break;
        }
    }
    /// <summary>
    /// Waits one second, then restores the rotate setting from DataManager.IsAllowRotate; only when
    /// it is enabled does it turn auto rotation back on for all four orientations.
    /// </summary>
    private IEnumerator UnLockOrientationCoroutine()
    {
        yield return new WaitForSeconds(1);   // Delay to prevent multiple call unlock
        MySoundManager.Instance.IsEnableRotate = DataManager.IsAllowRotate;
        if (MySoundManager.Instance.IsEnableRotate)
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }
    }
    private void UnLockOrientation()
    {
        MyCoroutiner.Start(UnLockOrientationCoroutine());
    }
    /// <summary>
    /// Subscribed in OnUGUIEnter and removed in OnUGUIExit.
    /// </summary>
    private void OnOrientationChanged(DeviceOrientation orientation)
    {
        // Do NOT auto rotate in gameplay scene
    }
    #endregion privates
    /// <summary>
    /// Checks and performs a single move. The target column comes from newPileIndex, or from the
    /// pointer x when it is -1. A column 0 to 3 is first tried as a foundation when the card is
    /// high enough or checkFoundationPileOnly is set, then as a tableau pile. A legal move records
    /// undo data through LogicHandler and tweens the card; otherwise the card goes back or touch is
    /// re-enabled, depending on isMoveBack.
    /// </summary>
    private void CheckCard(Card selectedCard, int newPileIndex = -1, bool checkFoundationPileOnly = false, bool isMoveBack = true)
    {
        if (selectedCard == null)
        {
            Card.IsAllowTouchCard = true;
            _allowTouchCard = true;
            return;
        }

        // Both touch gates stay closed until a tween callback or the failure path reopens them.
        _allowTouchCard = false;
        Card.IsAllowTouchCard = false;
        Card lastCardDeck = null;

        if (_listCardOutDeck.Count > 0)
        {
            lastCardDeck = _listCardOutDeck[_listCardOutDeck.Count - 1];
        }

        bool isRightMove = false;
        bool isMovedToFoundationPile = false;
        // enable this to check card is last index in deck
        bool isCardInDeckMoving = lastCardDeck == null ? false : selectedCard.CardID == lastCardDeck.CardID;

        // destination of the move
        Vector3 desPosition = Vector3.zero;

        int cardPileIndex = -1;
        int otherCardPileIndex = -1;
        int amountOfCheck = 1;
        // Landscape takes the column from the container's anchors. For anchors 0.2..0.8 on a
        // 1000-pixel screen, min is 200 and width 600; x 500 gives (500 - 200) / (600 / 7) = 3.5,
        // so column 3.
        if (newPileIndex == -1)
        {
            if (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlaySceneLandscape) // Check for landscape
            {
                RectTransform rt = _cardPileContainer.GetComponent<RectTransform>();
                float minPoint = rt.anchorMin.x * Screen.width;
                float width = rt.anchorMax.x * Screen.width;
                width = width - minPoint;
                newPileIndex = ((int)((selectedCard.PositionInCanvas.x - minPoint) / (width / _totalCardPile)));
            }
            else
            {
                // Portrait divides by Screen.width / _totalCardPile, an integer division (1080 / 7
                // = 154). The left and right card edges are also mapped; if they fall in different
                // columns, both are tried, left first. Example: column width 100, card width 80, x
                // 330 gives 290 -> 2 and 370 -> 3, so 2 then 3.
                newPileIndex = ((int)(selectedCard.PositionInCanvas.x / (Screen.width / _totalCardPile)));
                cardPileIndex = ((int)((selectedCard.PositionInCanvas.x - _cardSize.x / 2) / (Screen.width / _totalCardPile)));
                otherCardPileIndex = ((int)((selectedCard.PositionInCanvas.x + _cardSize.x / 2) / (Screen.width / _totalCardPile)));
                if (cardPileIndex < 0) cardPileIndex = 0;
                if (otherCardPileIndex < 0) otherCardPileIndex = 0;

                if (cardPileIndex != otherCardPileIndex)
                {
                    newPileIndex = cardPileIndex;
                    amountOfCheck = 2;
                }
            }
        }

        // World y of the card's top edge, compared with _foundationPileMinY.
        float cardHeight = selectedCard.transform.position.y + _cardSize.y / 2;
        for (int checkIndex = 0; checkIndex < amountOfCheck; checkIndex++)
        {
            if (checkIndex == 1)
            {
                newPileIndex = otherCardPileIndex;
            }

            if (newPileIndex <= 3 && newPileIndex >= 0)
            {
                // card start collect again when in foundation pile moving from y axis
                if (checkFoundationPileOnly || cardHeight >= _foundationPileMinY)
                {
                    FoundationPile destinationFoundationPile = _listFoundationPiles[newPileIndex];
                    // Check right or wrong put
                    if (LogicHandler.IsRightMove(destinationFoundationPile.LastCard, selectedCard, true))
                    {
                        // LogicHandler receives _stackUndo and returns the UndoData, whose start
                        // and end positions are filled in here for Undo.
                        UndoData tempUndoData = LogicHandler.MoveCardToFoundationPile(selectedCard, destinationFoundationPile, _stackUndo);
                        tempUndoData.OldPosition = _selectedCardPosition;
                        isMovedToFoundationPile = true;
                        isRightMove = true;
                        // Update move points
                        desPosition = destinationFoundationPile.transform.position;
                        tempUndoData.CurrentPosition = desPosition;
                    }
                }
            }

            // A column past the last pile never matches.
            if (newPileIndex >= _totalCardPile)
            {
                isRightMove = false;
            }
            else if (!isMovedToFoundationPile && newPileIndex < _listCardPiles.Count && newPileIndex >= 0)
            {
                CardPile destinationCardPile = _listCardPiles[newPileIndex];
                // Dropping a card back on its own pile is rejected.
                if (selectedCard.PileContainer == destinationCardPile)
                {
                    Debug.Log("PileContainer == cardPile");
                    isRightMove = false;
                }
                else
                {
                    isRightMove = LogicHandler.IsRightMove(destinationCardPile.LastCard, selectedCard, false);
                    // Store Undo Move Bakcward card
                    if (isRightMove)
                    {
                        // An empty pile receives the card at its origin; otherwise the card lands
                        // one face-up spacing below the current last card.
                        if (destinationCardPile.LastCard == null)
                        {
                            desPosition = destinationCardPile.transform.position;
                        }
                        else
                        {
                            desPosition = destinationCardPile.LastCard.transform.position;
                            desPosition += new Vector3(0, -_cardSpacingY);
                        }

                        if (destinationCardPile.LastCard != null)
                        {
                            _lastCardOfPileParent = destinationCardPile.LastCard.transform;
                        }
                        else
                        {
                            _lastCardOfPileParent = destinationCardPile.transform;
                        }

                        UndoData tempUndoData = LogicHandler.MoveCardToPile(selectedCard, destinationCardPile, _stackUndo);
                        tempUndoData.CurrentPosition = desPosition;
                        tempUndoData.OldPosition = _selectedCardPosition;
                    }
                }
            }

            // On success a waste card is removed from the waste first, which also re-slots the
            // rest. The card then tweens and is finished in OnCardEndMove, and the loop stops so
            // the second column is not tried.
            if (isRightMove)
            {
                if (isCardInDeckMoving)
                {
                    RemoveCardFromDeck(selectedCard);
                }

                Card.IsAllowTouchCard = false;
                selectedCard.AllowTouch = false;
                selectedCard.transform.DOMove(desPosition, _timeMoveToPile, true).onComplete += () =>
                {
                    MySoundManager.Instance.PlaySFX("Sounds/sfx_flip");
                    OnCardEndMove(selectedCard);
                    Card.IsAllowTouchCard = true;
                };
                break;
            }

            if (isMoveBack == false)
            {
                selectedCard.AllowTouch = true;
                Card.IsAllowTouchCard = true;
                _allowTouchCard = true;
            }
            else
            {
                // When the card straddles two columns and the first fails, the second is tried
                // before moving back.
                if (checkIndex == 0 && amountOfCheck == 2)
                {
                    continue;
                }
                selectedCard.AllowTouch = false;
                // A tableau card returns below the card before it, with the same spacing rules as
                // dealing, or to the pile origin if it was first. A foundation card returns to its
                // foundation's position.
                if (lastCardDeck != selectedCard)
                {
                    // Check if move to or from Pile
                    if (selectedCard.PileContainer != null)
                    {
                        // Check if It is fist card of pile
                        if (selectedCard.PileIndex == 0)
                        {
                            desPosition = selectedCard.PileContainer.transform.position;
                        }
                        else
                        {
                            Card prevCard = selectedCard.PileContainer.ListCards[selectedCard.PileIndex - 1];
                            desPosition = prevCard.transform.position;
                            if (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene)
                            {
                                if (prevCard.IsBack)
                                {
                                    desPosition += new Vector3(0, -_cardBackSpacingY);
                                }
                                else
                                {
                                    desPosition += new Vector3(0, -_cardSpacingY);
                                }
                            }
                            else
                            {
                                desPosition += new Vector3(0, -_cardSpacingY * _spacingYRatio);
                            }
                        }
                        Debug.Log("move back position: " + desPosition);
                        Debug.Log("selected card position: " + selectedCard.PositionInCanvas);

                    }
                    else if (selectedCard.FoundationPileContainer != null)
                    {
                        desPosition = selectedCard.FoundationPileContainer.transform.position;
                    }


                    selectedCard.transform.DOKill();
                    selectedCard.AllowTouch = false;
                    selectedCard.transform.DOMove(desPosition, _timeMoveToPile, true).onComplete += () =>
                    {
                        OnCardEndMoveBack(selectedCard);
                    };
                }
                else
                {
                    // Move card in deck
                    selectedCard.transform.DOKill();
                    selectedCard.transform.SetParent(selectedCard.OldParent, true);
                    selectedCard.transform.localScale = Vector3.one;
                    desPosition = GetCardOutDeckPosition(selectedCard.CardOutDeckIndex);
                    selectedCard.AllowTouch = false;
                    selectedCard.transform.DOLocalMove(desPosition, _timeMoveToPile, true).onComplete += () =>
                    {
                        OnCardEndMoveBack(selectedCard);
                    };
                }
            }

        }
    }

    /// <summary>
    /// Finishes a legal move when its tween ends. The move is counted here, not at the drop. A
    /// foundation card is reparented there, plays its effect and the next sound in the rotation (0,
    /// 1, 2, 0, ...); a tableau card is reparented under the pile's previous last card. Afterwards
    /// a win check starts unless auto complete runs, and Hint(true) runs as the lose check.
    /// </summary>
    private void OnCardEndMove(Card card)
    {
        Debug.Log("OnCardEndMove");
        OnMove();
        if (card.FoundationPileContainer != null)
        {
            card.transform.SetParent(card.FoundationPileContainer.transform, true);
            card.FoundationPileContainer.PlayEffect(card);
            MySoundManager.Instance.PlaySFX(_listFoundationSound[_currentFoundationSound]);
            _currentFoundationSound++;
            if (_currentFoundationSound >= _listFoundationSound.Count)
            {
                _currentFoundationSound = 0;
            }
        }
        else if (card.PileContainer != null)
        {
            // Keep the current pile --> push ordering issue
            if (_lastCardOfPileParent != null)
            {
                card.transform.SetParent(_lastCardOfPileParent, true);
            }

            // Play Ani for last card, and not for the first card of 7 pile
            if (card.CardID != 12 && card.CardID != 25 && card.CardID != 38 && card.CardID != 51 &&
                card.transform.childCount == 7)
            {
                card.PlayCardEffect();
            }
        }
        card.transform.SetAsLastSibling();
        card.AllowTouch = true;
        card.OldParent = null;

        _lastCardOfPileParent = null;
        _selectedCard = null;

        _allowTouchCard = true;
        Card.IsAllowTouchCard = true;

        if (!_isAutoCompleting)
        {
            MyCoroutiner.Start(CheckWin());
        }
        // OnMove above already ran HideTextHint, which leaves _allowHint true, so this check is
        // not blocked.
        Hint(true);
    }
    /// <summary>
    /// Finishes a rejected move: the card goes back under its old parent and touch reopens; no move
    /// is counted.
    /// </summary>
    private void OnCardEndMoveBack(Card card)
    {
        Debug.Log("OnCardEndMoveBack");
        card.transform.SetParent(card.OldParent, true);
        card.AllowTouch = true;
        _selectedCard = null;

        _allowTouchCard = true;
        Card.IsAllowTouchCard = true;
    }
    #endregion delegates

    #region other functions
    /// <summary>
    /// Shows one hint after a delay by flying a clone of the card to the destination over
    /// _highLightTime and destroying the clone when it arrives. It exits at once when called from a
    /// lose check. _allowHint stays false while the clone flies, so Hint calls in that time do
    /// nothing.
    /// </summary>
    private IEnumerator HighLightHint(bool isCheckLose, Card card, Vector3 destination, float delay = 0)
    {
        if (isCheckLose || card.gameObject == null) yield break;
        yield return new WaitForSeconds(delay);

        Debug.Log("HighLightHint");
        MySoundManager.Instance.PlaySFX("Sounds/sfx_hint");
        _allowHint = false;

        GameObject cloneCard = Instantiate(card.gameObject);
        cloneCard.transform.SetParent(_cardMover.transform, true);
        cloneCard.transform.localScale = Vector3.one;
        cloneCard.transform.position = card.transform.position;
        cloneCard.GetComponent<Card>().PlayEffect();

        // Kept in _listHintAction; HideTextHint kills it with complete set, which runs this
        // onComplete and destroys the clone.
        Tweener tweener = cloneCard.transform.DOMove(destination, _highLightTime).SetEase(Ease.OutSine);
        tweener.onComplete += () =>
        {
            DestroyImmediate(cloneCard);
            _allowHint = true;
        };
        _cardMover.transform.SetAsLastSibling();
        _listHintAction.Add(tweener);
    }
    /// <summary>
    /// Stops pending hint coroutines, ends card and deck hints and completes hint tweens. It always
    /// leaves _allowHint true.
    /// </summary>
    private void HideTextHint()
    {
        _allowHint = false;

        foreach(var coroutine in _listCoroutines)
        {
            MyCoroutiner.Stop(coroutine);
        }
        _listCoroutines.Clear();

        _txtHint.gameObject.SetActive(false);
        if (_currentHintCard != null)
        {
            for (int i = 0; i < _listHintCards.Count; i++)
            {
                _listHintCards[i].EndHint();
            }
        }
        _listHintCards.Clear();

        for (int i = 0; i < _listHintAction.Count; i++)
        {
            _listHintAction[i].Kill(true);
        }
        _listHintAction.Clear();
        _cardDeck.EndHint();
        _allowHint = true;
    }
    /// <summary>
    /// Searches for moves in a fixed order: tableau to tableau, tableau to foundation, the
    /// LogicHandler foundation-and-pile check, top waste card, then stock and waste for any
    /// playable card. Each find queues a HighLightHint whose delay grows by _highLightTime. With
    /// isCheckLose it shows nothing and returns at the first move found. If nothing was found and
    /// the stock is empty, it calls DoLoseGame.
    /// </summary>
    private void Hint(bool isCheckLose = false)
    {
        if (_isWinGame) return;

        if (!_allowHint)
        {
            return;
        }

        // The name grows by appending the current count: "HighlightCoroutine", then
        // "HighlightCoroutine0", then "HighlightCoroutine01", so each coroutine of one search has
        // its own name to stop.
        string coroutine = hightLightCoroutine;

        // Find hint
        _currentHintCard = null;

        if (!isCheckLose)
        {
            HideTextHint();
        }

        _listHintCards.Clear();

        // Starts one step negative so the first hint gets delay 0: -1.2 + 1.2 = 0, then 1.2, 2.4
        // and so on.
        float totalDelay = -_highLightTime;

        /////// Check cards in CardPiles
        for (int index = _listCardPiles.Count, i = 0; i < index; i++)
        {
            // CardPile cardPile1
            CardPile cardPile1 = _listCardPiles[i];

            #region CardPile cardPile2
            for (int j = 0; j < index; j++)
            {
                if (i == j)
                {
                    continue;
                }

                CardPile cardPile2 = _listCardPiles[j];
                // x is the index of the movable card in cardPile1 (negative if none); y is the
                // index of the target card in cardPile2, or -1 for a move onto the pile itself.
                Vector2 hintCard = LogicHandler.CheckHintCardPiles(cardPile1, cardPile2);

                if (hintCard.x >= 0)
                {
                    var x = (int)hintCard.x - 1;
                    Vector3 destination;

                    // A target of -1 aims the hint at the pile's own position.
                    if ((int)hintCard.y == -1)
                    {
                        destination = cardPile2.transform.position;

                        _listHintCards.Add(cardPile1.ListCards[(int)hintCard.x]);

                        totalDelay += _highLightTime;
                        if (isCheckLose)
                        {
                            return;
                        }
                        coroutine += _listCoroutines.Count.ToString();
                        _listCoroutines.Add(coroutine);
                        MyCoroutiner.Start(coroutine, HighLightHint(isCheckLose, cardPile1.ListCards[(int)hintCard.x], destination, totalDelay));
                    }
                    else
                    {
                        // Giải quyết left ?
                        if (x >= 0 && !cardPile1.ListCards[x].IsBack && !LogicHandler.IsRightMoveToFoundation(cardPile1.ListCards[x], _listFoundationPiles))
                        {
                            continue;
                        }
                        // Add many card at a time ?
                        _listHintCards.Add(cardPile1.ListCards[(int)hintCard.x]);
                        destination = cardPile2.ListCards[(int)hintCard.y].transform.position;
                        destination.y -= _cardSpacingY; // End point to hint

                        totalDelay += _highLightTime;
                        if (isCheckLose)
                        {
                            return;
                        }
                        coroutine += _listCoroutines.Count.ToString();
                        _listCoroutines.Add(coroutine);

                        MyCoroutiner.Start(coroutine, HighLightHint(isCheckLose, cardPile1.ListCards[(int)hintCard.x], destination, totalDelay));
                    }
                }
            }
            #endregion
        }

        /////// Check foundation piles for cards
        for (int index = _listCardPiles.Count, i = 0; i < index; i++)
        {
            CardPile cardPile = _listCardPiles[i];
            for (int j = 0; j < _listFoundationPiles.Count; j++)
            {
                Vector2 hintCard = LogicHandler.CheckHintFoundationPiles(cardPile, _listFoundationPiles[j]);
                if (isCheckLose && hintCard.x >= 0)
                {
                    return;
                }
                if (hintCard.x >= 0)
                {
                    totalDelay += _highLightTime;
                    if (isCheckLose)
                    {
                        return;
                    }
                    coroutine += _listCoroutines.Count.ToString();
                    _listCoroutines.Add(coroutine);
                    MyCoroutiner.Start(coroutine, HighLightHint(isCheckLose, cardPile.LastCard, _listFoundationPiles[j].transform.position, totalDelay));

                    _listHintCards.Add(cardPile.LastCard);
                    break;
                }
            }
        }

        /////// Check both CardPile + Foundation for cards
        // x : card pile index of the card to move
        // y : index of that card in its pile
        // z : destination card pile
        // w : destination card index
        Vector4 pileToFoundation = LogicHandler.CheckHintCardPiles(_listFoundationPiles, _listCardPiles);
        // An x of -1 means LogicHandler found no such move.
        if (pileToFoundation.x != -1)
        {
            Debug.Log("pileToFoundation = LogicHandler.CheckHintCardPiles");
            totalDelay += _highLightTime;
            Card card = _listCardPiles[(int)pileToFoundation.x].ListCards[(int)pileToFoundation.y];
            Card destinationCard = _listCardPiles[(int)pileToFoundation.z].ListCards[(int)pileToFoundation.w];
            Vector3 destination = destinationCard.transform.position + new Vector3(0, -_cardSpacingY);
            coroutine += _listCoroutines.Count.ToString();
            _listCoroutines.Add(coroutine);
            MyCoroutiner.Start(coroutine, HighLightHint(isCheckLose, card, destination, totalDelay));

            _listHintCards.Add(card);
        }

        /////// Check Card in Deck for hint
        /// From Card Deck to Card
        if (_listCardOutDeck.Count > 0)
        {
            Card card = _listCardOutDeck[_listCardOutDeck.Count - 1];
            for (int i = 0; i < _listCardPiles.Count; i++)
            {
                if (LogicHandler.IsRightMove(_listCardPiles[i].LastCard, card))
                {
                    Debug.Log("Have hint: list card deck -> card pile: " + i + " card index: " + i);
                    Vector3 destination;
                    if (_listCardPiles[i].LastCard == null)
                    {
                        destination = _listCardPiles[i].transform.position;
                    }
                    else
                    {
                        destination = _listCardPiles[i].LastCard.transform.position;
                        destination.y -= _cardSpacingY;
                    }
                    totalDelay += _highLightTime;
                    if (isCheckLose)
                    {
                        return;
                    }
                    coroutine += _listCoroutines.Count.ToString();
                    _listCoroutines.Add(coroutine);
                    MyCoroutiner.Start(coroutine, HighLightHint(isCheckLose, card, destination, totalDelay));
                    _listHintCards.Add(card);
                }
            }

            for (int i = 0; i < _listFoundationPiles.Count; i++)
            {
                if (LogicHandler.IsRightMove(_listFoundationPiles[i].LastCard, card, true))
                {
                    Debug.Log("Have hint: list card deck -> foundation pile: " + i + " card index: " + i);
                    totalDelay += _highLightTime;
                    if (isCheckLose)
                    {
                        return;
                    }
                    coroutine += _listCoroutines.Count.ToString();
                    _listCoroutines.Add(coroutine);
                    MyCoroutiner.Start(coroutine, HighLightHint(isCheckLose, card, _listFoundationPiles[i].transform.position, totalDelay));
                    _listHintCards.Add(card);
                    break;
                }
            }
        }

        /// Hightlight Refresh Card Deck
        if (_cardIDs.Count > 0 && _listHintCards.Count == 0)
        {
            if (!isCheckLose)
            {
                _cardDeck.Hint(totalDelay);
            }

            Card checkCardInDeck = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
            var tempList = _cardIDs.ToList();
            for (int i = 0; i < tempList.Count; i++)
            {
                checkCardInDeck.CardID = tempList[i];
                if (LogicHandler.IsRightMove(checkCardInDeck, _listCardPiles) != -1 || LogicHandler.IsRightMove(checkCardInDeck, _listFoundationPiles, false))
                {
                    totalDelay += _highLightTime;
                    MyPoolManager.Instance.Return(checkCardInDeck.gameObject);
                    return;
                }
            }
            MyPoolManager.Instance.Return(checkCardInDeck.gameObject);
        }

        /// Check there cards can be put in piles
        /// Check all cards in deck,
        /// AND also this card deck: Done. Need checking
        if (_listCardOutDeck.Count > 0)
        {
            for (int i = 0; i < _listCardOutDeck.Count; i++)
            {
                if ((LogicHandler.IsRightMove(_listCardOutDeck[i], _listCardPiles)) != -1
                    || LogicHandler.IsRightMove(_listCardOutDeck[i], _listFoundationPiles, false))
                {
                    totalDelay += _highLightTime;
                    if (isCheckLose)
                    {
                        return;
                    }
                    if (_listHintCards.Count == 0)
                    {
                        _cardDeck.Hint(totalDelay);
                    }
                    return;
                }
            }
        }

        // The loss needs both an empty hint list and an empty stock.
        if (_listHintCards.Count == 0 && _cardIDs.Count == 0)
        {
            DoLoseGame();
        }
    }
    /// <summary>
    /// Waits for every tableau pile's bottom card to face up. If any pile starts with a face-down
    /// card it stops; otherwise every remaining card is face-up and the game is marked won. An
    /// empty table, stock and waste also starts the win effect. While _isAllowShowAutoComplete
    /// holds, a popup offers auto complete: its first callback declines and shows the auto-complete
    /// button, the second starts it.
    /// </summary>
    private IEnumerator CheckWin()
    {
        bool isCompleted = true;
        for (int i = 0; i < _listCardPiles.Count; i++)
        {
            CardPile cardPile = _listCardPiles[i];
            if (cardPile.ListCards.Count > 0 && cardPile.ListCards[0].IsBack)
            {
                yield break;
            }

            if (cardPile.ListCards.Count != 0 || _cardIDs.Count != 0 || _listCardOutDeckIDs.Count != 0)
            {
                isCompleted = false;
            }
        }

        //Have win effect, disable 
        _isWinGame = true;
        if (isCompleted)
        {
            ShowEffectWin();
        }

        if (_isAllowShowAutoComplete)
        {
            MySoundManager.Instance.PlaySFX("Sounds/sfx_autocomplete");

            MyUGUIPopup2Buttons popup = (MyUGUIPopup2Buttons)MyUGUIManager.Instance.ShowPopup(EPopupID.Dialog2ButtonsPopup);
            popup.SetData("Do you want to auto complete", string.Empty, obj =>
             {
                 MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
                 _isAllowShowAutoComplete = false;
                 popup.Hide();
                 DontAutoComplete(obj);
             }, string.Empty, obj =>
             {
                 MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
                 popup.Hide();
                 DoAutoComplete();
             });
        }
    }

    /// <summary>
    /// Plays the rest of the game at 30% tween time. Each pass moves tableau bottoms to
    /// foundations. When none move, it recycles an empty stock, plays the waste top to foundations,
    /// or draws one card. It ends with ShowEffectWin once the tableau, waste and stock are all
    /// empty. Moves go through MoveCardToFoundationPile with _stackUndo, as manual moves do.
    /// </summary>
    private IEnumerator AutoComplete()
    {
        GameController.Instance.IsAllowTime = false;
        _isEndGame = true;
        _isAutoCompleting = true;

        _timeCardDeckMove = _timeCardDeckMoveNormal * 0.3f;
        _timeMoveToPile = _timeMoveToPileNormal * 0.3f;
        int soundfx = 1;

        while (true)
        {
            // Stops if something cleared both end and win flags while it waited, such as Undo
            // after a new deal.
            if (!_isEndGame && !_isWinGame) yield break;

            bool haveMove = false;

            foreach (var cardPile in _listCardPiles)
            {
                foreach (var foundationPile in _listFoundationPiles)
                {
                    // Drains a pile as long as its current last card fits this foundation, waiting
                    // one move time per card.
                    while (cardPile.LastCard != null && LogicHandler.IsRightMove(foundationPile.LastCard, cardPile.LastCard, true))
                    {
                        Card selectedCard = cardPile.LastCard;
                        // Check card can collect
                        LogicHandler.MoveCardToFoundationPile(selectedCard, foundationPile, _stackUndo);
                        selectedCard.transform.SetParent(_cardMover.transform, true);
                        selectedCard.transform.DOMove(foundationPile.transform.position, _timeMoveToPile).onComplete += () =>
                        {
                            selectedCard.transform.SetParent(foundationPile.transform, true);
                            selectedCard.transform.SetAsLastSibling();
                            selectedCard.PlayCardEffect();
                        };
                        haveMove = true;
                        MySoundManager.Instance.PlaySFX("Sounds/sfx_collect" + soundfx);
                        soundfx++;
                        if (soundfx > 10)
                        {
                            soundfx = 1;
                        }
                        yield return new WaitForSeconds(_timeMoveToPile);
                    }
                }
            }

            if (!haveMove)
            {
                if (_cardIDs.Count == 0)
                {
                    // Recycles only when the stock is empty, so the draws below can continue from
                    // the start; ResetCardDeck does nothing if the waste is empty too.
                    ResetCardDeck();
                    yield return new WaitForSeconds(_timeCardDeckMove);
                }

                for (int j = 0; j < _listFoundationPiles.Count; j++)
                {
                    var foundationPile = _listFoundationPiles[j];
                    while (_listCardOutDeck.Count > 0 && LogicHandler.IsRightMove(foundationPile.LastCard, _listCardOutDeck[_listCardOutDeck.Count - 1], true))
                    {
                        Card selectedCard = _listCardOutDeck[_listCardOutDeck.Count - 1];
                        LogicHandler.MoveCardToFoundationPile(selectedCard, foundationPile, _stackUndo);
                        _listCardOutDeck.Remove(selectedCard);
                        _listCardOutDeckIDs.Remove(selectedCard.CardID);
                        selectedCard.transform.SetParent(_cardMover.transform);
                        selectedCard.transform.DOMove(foundationPile.transform.position, _timeMoveToPile).onComplete += () =>
                        {
                            selectedCard.transform.SetParent(foundationPile.transform, true);
                            selectedCard.transform.SetAsLastSibling();
                            selectedCard.PlayCardEffect();
                        };
                        haveMove = true;
                        // Scan the foundation piles again from the first one
                        j = -1;
                        MySoundManager.Instance.PlaySFX("Sounds/sfx_collect" + soundfx);
                        soundfx++;
                        if (soundfx > 10)
                        {
                            soundfx = 1;
                        }
                        yield return new WaitForSeconds(_timeMoveToPile);
                    }
                }

                // Any waste move starts a new pass so the tableau is checked again first.
                if (haveMove) continue;

                // Draws a single card, whatever the three-card setting.
                MoveCardOutDeck();
                yield return new WaitForSeconds(_timeCardDeckMove);

                for (int j = 0; j < _listFoundationPiles.Count; j++)
                {
                    var foundationPile = _listFoundationPiles[j];
                    while (_listCardOutDeck.Count > 0 && LogicHandler.IsRightMove(foundationPile.LastCard, _listCardOutDeck[_listCardOutDeck.Count - 1], true))
                    {
                        Card selectedCard = _listCardOutDeck[_listCardOutDeck.Count - 1];
                        LogicHandler.MoveCardToFoundationPile(selectedCard, foundationPile, _stackUndo);
                        _listCardOutDeck.Remove(selectedCard);
                        _listCardOutDeckIDs.Remove(selectedCard.CardID);
                        selectedCard.transform.SetParent(_cardMover.transform, true);
                        selectedCard.transform.DOMove(foundationPile.transform.position, _timeMoveToPile).onComplete += () =>
                        {
                            selectedCard.transform.SetParent(foundationPile.transform, true);
                            selectedCard.transform.SetAsLastSibling();
                            selectedCard.PlayCardEffect();
                        };
                        haveMove = true;
                        // Scan the foundation piles again from the first one
                        j = -1;
                        MySoundManager.Instance.PlaySFX("Sounds/sfx_collect" + soundfx);
                        soundfx++;
                        if (soundfx > 10)
                        {
                            soundfx = 1;
                        }
                        yield return new WaitForSeconds(_timeMoveToPile);
                    }
                }
            }

            bool isCompleted = true;
            for (int i = 0; i < _listCardPiles.Count; i++)
            {
                if (_listCardPiles[i].ListCards.Count > 0 || _listCardOutDeckIDs.Count > 0 || _cardIDs.Count > 0)
                {
                    isCompleted = false;
                    break;
                }
            }

            if (isCompleted)
            {
                ShowEffectWin();
                yield break;
            }
        }
    }
    /// <summary>
    /// Shows the lose popup unless auto complete runs, the game is won, or the player dismissed the
    /// popup before; the hint button re-arms it. Replay deals again. Cancel keeps the table, but
    /// _isEndGame stays set, so the table is not saved on exit or quit.
    /// </summary>
    private void DoLoseGame()
    {
        if (_isAutoCompleting || _isWinGame || !_isAllowShowPopupLose)
        {
            return;
        }

        _isEndGame = true;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_lose");

        LosePopup popup = (LosePopup)MyUGUIManager.Instance.ShowPopup(EPopupID.LosePopup);
        popup.setData(() =>
        {
            _isShowAd = true;
            MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
            OnReplayGame();
        }, () =>
        {
            // Reset hint when cancel
            MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
            _isAllowShowPopupLose = false;
        });
    }
    /// <summary>
    /// Records the result, stops the timer, hides the foundation cards and shows one win animation.
    /// The click panel then waits for the tap that leads to DoWinGame.
    /// </summary>
    private void ShowEffectWin()
    {
        _isEndGame = true;
        _isWinGame = true;

        switch (GameMode)
        {
            case EGameMode.RandomShuffle:
                // Stars for RandomShuffle: 3 if time <= Time3Star, 2 if <= Time2Star, else 1. With
                // thresholds 120 and 180, a 150-second game gets 2.
                int star = 1;
                LevelData levelData = DataManager.GetLevelData(DataManager.CurrentLevel);
                if (levelData != null)
                {
                    if (_currentTimes <= levelData.Time3Star)
                    {
                        star = 3;
                    }
                    else if (_currentTimes <= levelData.Time2Star)
                    {
                        star = 2;
                    }
                }

                DataManager.SaveGame(GameMode, _currentTimes, _moves, star);
                DataManager.UpMaxLevel();
                break;
            case EGameMode.DailyChallenge:
                DataManager.SaveGame(GameMode, _currentTimes, _moves, 0);
                break;
            case EGameMode.WinningDeal:
                DataManager.SaveGame(GameMode, _currentTimes, _moves, 0);
                break;
        }
        GameController.Instance.IsAllowTime = false;

        //make card invisible
        for (int i = 0; i < _listFoundationPiles.Count; i++)
        {
            FoundationPile foundationPile = _listFoundationPiles[i];
            for (int j = 0; j < foundationPile.ListCards.Count; j++)
            {
                foundationPile.ListCards[j].gameObject.SetActive(false);
            }
        }

        int number = _listEffectWin.Count;

        // Random.Range with ints excludes the upper bound, so the index runs from 1 to Count - 1,
        // i.e. 1..9 for the ten effects. A missing animation returns before the click panel is
        // shown.
        GameObject animation = _listEffectWin[UnityEngine.Random.Range(1, number)];
        if (animation == null) return;

        animation.SetActive(true);
        _currentEffectWin = animation;
        _btnPanelClick.SetActive(true);
    }
    /// <summary>
    /// Shows the mode's result popup after the win effect. It blocks back navigation, marks the
    /// next entry as a new game and resets the stored state. RandomShuffle shows stars and times
    /// with replay or next-level callbacks. DailyChallenge plays a cup-and-calendar sequence before
    /// its popup. WinningDeal ranks the time against three stored best times.
    /// </summary>
    public void DoWinGame()
    {
        _isAllowBack = false;
        _isEndGame = true;
        _isWinGame = true;
        GameController.Instance.IsNewGame = true;
        GameController.Instance.IsAllowTime = false;
        DataManager.ResetGameState();
        MySoundManager.Instance.PlaySFX("Sounds/sfx_win");
        switch (GameMode)
        {
            case EGameMode.RandomShuffle:
                float bestTime = DataManager.GetLevelBestTime();
                // A stored 0 means no best time yet; otherwise the lower of stored and current
                // time is shown.
                if (bestTime == 0)
                {
                    bestTime = _currentTimes;
                }
                else if (bestTime > _currentTimes)
                {
                    bestTime = _currentTimes;
                }

                int star = 1;
                LevelData levelData = DataManager.GetLevelData(DataManager.CurrentLevel);
                if (levelData != null)
                {
                    if (_currentTimes <= levelData.Time3Star)
                    {
                        star = 3;
                    }
                    else if (_currentTimes <= levelData.Time2Star)
                    {
                        star = 2;
                    }
                }

                RandomPopup popup = (RandomPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.RandomPopup);
                popup.setData(star, DataManager.CurrentLevel.ToString(), GameUtilities.ConvertTime(_currentTimes), GameUtilities.ConvertTime(bestTime), () =>
                {
                    Debug.Log("Callback Replay");
                    DealCards();
                }, () =>
                {
                    levelData = DataManager.GetLevelData(DataManager.CurrentLevel + 1);
                    // Advancing the level before DealCards makes the new deal use the next level.
                    DataManager.CurrentLevel++;
                    DealCards();
                });
                break;
            case EGameMode.DailyChallenge:
                _cupAnim.transform.localPosition = Vector3.zero;
                _cupAnim.transform.localScale = Vector3.one;
                _cupAnim.SetActive(true); // Tween animation

                // Tween cup
                _cupAnim.transform.DOScale(4, 1.2f).onComplete += () =>
                {
                    CalendarPopup calendarScript = _calendarPopup.GetComponent<CalendarPopup>();
                    calendarScript.OnFinishProgress = () =>
                    {
                        // Store today to winday variable
                        // In case user back --> winday still here
                        DateTime winDate = DataManager.DateTimePlay.AddDays(1);
                        if (DateTime.Compare(winDate, DateTime.Now) > 0)
                        {
                            winDate = DateTime.Now;
                        }
                        Debug.Log("Winday: " + winDate);
                        Debug.Log("Compare: " + DateTime.Compare(winDate, DateTime.Now));

                        DailyPopup popup2 = (DailyPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.DailyPopup);
                        popup2.setData(DataManager.DateTimePlay.ToShortDateString(),
                            () =>
                            {
                                // Home
                                MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene, false);
                            }, () =>
                            {
                                DataManager.GameMode = EGameMode.DailyChallenge;
                                DataManager.CurrentLevel = -1;
                                // The next daily date comes from DailyChallengeScene based on
                                // winDate, and the table is reset and dealt for it.
                                DataManager.DateTimePlay = DailyChallengeScene.GetAvaiableDayAfterWin(winDate);
                                DataManager.ResetGameState();

                                ResetGame();
                                DealCards();
                            });
                    };
                    _calendarPopup.SetActive(true);
                    calendarScript.UpdateUI(DataManager.DateTimePlay);
                    _calendarPopup.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    _calendarPopup.transform.DOScale(1, 0.7f).onComplete += () =>
                    {
                        Vector3 pos = calendarScript.GetDatePosition(DataManager.DateTimePlay);
                        _cupAnim.transform.DOScale(0.2f, 0.7f);
                        _cupAnim.transform.DOMove(pos, 0.7f, true).onComplete += () =>
                        {
                            _cupAnim.SetActive(false);
                            calendarScript.UpdateProgress();
                        };
                    };
                };
                break;
            case EGameMode.WinningDeal:
                // Rank 1, 2 or 3 for the first stored best time (Fast, Medium, Slow) that the
                // current time meets, -1 if slower than all; e.g. bests 60/90/120 and 100 s give
                // 3.
                int type = -1;
                if (_currentTimes <= DataManager.GetBestTime(TopSaveType.Fast))
                {
                    type = 1;
                }
                else if (_currentTimes <= DataManager.GetBestTime(TopSaveType.Medium))
                {
                    type = 2;
                }
                else if (_currentTimes <= DataManager.GetBestTime(TopSaveType.Slow))
                {
                    type = 3;
                }

                string topFast = GameUtilities.ConvertTime(DataManager.GetBestTime(TopSaveType.Fast));
                string topMedium = GameUtilities.ConvertTime(DataManager.GetBestTime(TopSaveType.Medium));
                string topSlow = GameUtilities.ConvertTime(DataManager.GetBestTime(TopSaveType.Slow));

                Debug.Log("DoWinGame: Top1: " + topFast + " - Top2: " + topMedium + " - Top3: " + topSlow);
                WinningPopup winningPopup = (WinningPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.WinningPopup);
                winningPopup.setData(type, GameUtilities.ConvertTime(_currentTimes), topFast, topMedium, topSlow, () =>
                {
                    DealCards();
                }, () =>
                {
                    MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene, false);
                });
                break;
        }

    }

    /// <summary>
    /// Reverts the top undo entry. _allowUndo blocks further undos until OnEndMoveUndo runs, or
    /// until the immediate return of the refresh case. Undo counts as a move.
    /// </summary>
    private void Undo()
    {
        Debug.Log("Undo: Stack count: " + _stackUndo.Count + " allowUndo: " + _allowUndo);
        if (_stackUndo.Count == 0 || !_allowUndo) return;

        _allowUndo = false;

        Debug.Log("UnDo()");
        OnMove();
        MySoundManager.Instance.PlaySFX("Sounds/sfx_undo");
        var undoData = _stackUndo.Pop();
        undoData.MainCard = null;

        // Undoing a recycle. Later draws sit above this entry, so they are undone first; reaching
        // it means the stock holds only the recycled cards. They are discarded here and recreated
        // as waste cards from the saved IDs.
        if (undoData.CurrentPositionType == UndoData.EPositionType.RefreshCardDeck)
        {
            Debug.Log("UndoData.EPositionType.RefreshCardDeck");
            _cardIDs.Clear();
            _cardDeck.ActiveResetMode();
            _listCardOutDeck.Clear();
            _listCardOutDeckIDs.Clear();
            _listCardOutDeckIDs.AddRange(undoData.ListCardOutDeck);
            for (int i = 0; i < _listCardOutDeckIDs.Count; i++)
            {
                Debug.Log("card id: " + _listCardOutDeckIDs[i]);
                Card cardOutDeck = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
                cardOutDeck.CardID = _listCardOutDeckIDs[i];
                cardOutDeck.IsBack = false;
                cardOutDeck.AllowTouch = false;
                cardOutDeck.CardOutDeckIndex = 0;
                cardOutDeck.OnPointClick = OnCardClick;
                cardOutDeck.OnDragCardDelegate = OnDragCard;
                cardOutDeck.OnEndDragDelegate = OnEndDragCard;
                cardOutDeck.gameObject.SetActive(true);
                if (_cardDeckContainer == null)
                {
                    cardOutDeck.transform.SetParent(_foundationContainer.transform, true);
                }
                else
                {
                    cardOutDeck.transform.SetParent(_cardDeckContainer.transform, true);
                }
                cardOutDeck.transform.localScale = Vector3.one;
                cardOutDeck.transform.localPosition = GetCardOutDeckPosition(0);
                cardOutDeck.transform.SetAsLastSibling();
                cardOutDeck.UpdateSize();
                _listCardOutDeck.Add(cardOutDeck);
            }
            // Only the last three waste cards fly from the deck to slots 0, 1 and 2; the rest stay
            // at slot 0. With five IDs, cards 2, 3 and 4 get slots 0, 1 and 2.
            int index = _listCardOutDeckIDs.Count - 3;
            index = index < 0 ? 0 : index;
            int slot = 0;
            for (int i = index; i < _listCardOutDeck.Count; i++)
            {
                Card card = _listCardOutDeck[i];
                card.gameObject.SetActive(true);
                card.CardOutDeckIndex = slot;
                card.transform.position = _cardDeck.transform.position;
                card.transform.DOLocalMove(GetCardOutDeckPosition(slot), _timeCardDeckMove, true).onComplete += OnCardDeckEndMove;
                card.transform.SetAsLastSibling();
                slot++;
            }
            _allowUndo = true;
            return;
        }
        else
        {
            // LogicHandler fills MainCard. If no card is found, this entry is dropped and the next
            // one undone, with _allowUndo set again so the guard passes; an empty stack ends the
            // recursion.
            LogicHandler.FindMainCardUndoData(undoData, _listCardOutDeck, _listFoundationPiles, _listCardPiles);
            if (undoData.OldPositionType == UndoData.EPositionType.CardInDeck)
            {
                _cardDeck.ActiveNormalMode();
            }

            Card mainCard = undoData.MainCard;

            if (mainCard == null)
            {
                _allowUndo = true;
                Undo();
                return;
            }

            // Undoing a play from the waste: the current top two waste cards slide to slots 1 and
            // 0, making room for the card coming back to slot 2.
            if (undoData.OldPositionType == UndoData.EPositionType.CardOutDeck)
            {
                if (_listCardOutDeck.Count >= 3)
                {
                    int slot = 1;
                    for (int i = _listCardOutDeck.Count - 1; i >= _listCardOutDeck.Count - 2; i--)
                    {
                        _listCardOutDeck[i].transform.DOLocalMove(GetCardOutDeckPosition(slot), _timeCardDeckMove);
                        slot--;
                    }
                }
            }
            Debug.Log("Card: number " + mainCard.CardNumber);

            mainCard.gameObject.SetActive(true);
            mainCard.DOKill();
            mainCard.AllowTouch = false;

            // Cards going back to the deck are reparented to the waste's parent; others fly on the
            // mover layer so they draw above every pile.
            if (undoData.OldPositionType == UndoData.EPositionType.CardInDeck)
            {
                if (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene)
                {
                    mainCard.transform.SetParent(_foundationContainer.transform, true);
                }
                else
                {
                    mainCard.transform.SetParent(_cardDeckContainer.transform, true);
                }
            }
            else
            {
                mainCard.transform.SetParent(_cardMover.transform, true);
            }
            mainCard.UpdateSize();
            // A three-card draw is undone in one step. The other two draws' entries are popped,
            // the two cards beneath fly back to the deck with the main card, and the next three
            // cards back slide into slots 2, 1 and 0. With eight waste cards, 7, 6 and 5 return
            // and 4, 3 and 2 are re-slotted.
            if (undoData.IsMove3Card)
            {
                _stackUndo.Pop();
                _stackUndo.Pop();
                for (int i = _listCardOutDeck.Count - 2; i > _listCardOutDeck.Count - 4; i--)
                {
                    Card card = _listCardOutDeck[i];
                    card.transform.DOMove(undoData.OldPosition, _timeMoveToPile, true);
                }

                int index = 2;
                for (int i = _listCardOutDeck.Count - 4; i >= 0 && i > _listCardOutDeck.Count - 7; i--)
                {
                    Card card = _listCardOutDeck[i];
                    card.transform.DOLocalMove(GetCardOutDeckPosition(index), _timeMoveToPile, true);
                    index--;
                }

                mainCard.transform.DOMove(undoData.OldPosition, _timeMoveToPile, true).onComplete += () =>
                {
                    OnEndMoveUndo(undoData);
                };
            }
            else
            {
                mainCard.transform.DOMove(undoData.OldPosition, _timeMoveToPile, true).onComplete += () =>
                {
                    OnEndMoveUndo(undoData);
                };
            }
        }

        // Any undo clears the win flag, and the auto-complete offer comes back if it was declined.
        _isWinGame = false;
        if (!_isAllowShowAutoComplete)
        {
            _isAllowShowAutoComplete = true;
            _btnAutoComplete.SetActive(false);
            _btnHint.SetActive(true);
        }
    }

    /// <summary>
    /// Finishes an undo once the card has arrived. The card is face-up and touchable again, pile
    /// indices of -1 mean no pile, and LogicHandler restores the pile contents for the card's
    /// original location type.
    /// </summary>
    private void OnEndMoveUndo(UndoData undoData)
    {
        Card mainCard = undoData.MainCard;
        mainCard.AllowTouch = true;
        mainCard.IsBack = false;
        CardPile oldPile = undoData.OldPile == -1 ? null : _listCardPiles[undoData.OldPile];
        CardPile currentPile = undoData.CurrPile == -1 ? null : _listCardPiles[undoData.CurrPile];
        FoundationPile currFoundationPile = undoData.CurrFoundationPile == -1 ? null : _listFoundationPiles[undoData.CurrFoundationPile];
        FoundationPile oldFoundationPile = undoData.OldFoundationPile == -1 ? null : _listFoundationPiles[undoData.OldFoundationPile];
        Debug.Log("Old position type: " + undoData.OldPositionType);
        Debug.Log("Curr position type: " + undoData.CurrentPositionType);

        switch (undoData.OldPositionType)
        {
            case UndoData.EPositionType.CardInDeck:
                Debug.Log("UndoData.EPositionType.CardInDeck");
                if (undoData.IsMove3Card)
                {
                    // Removes the last three waste cards from the top down and pushes each ID onto
                    // the stock. Draw order A, B, C is pushed as C, B, A, so A is drawn first
                    // again. Only the last removal re-slots the remaining waste.
                    int index1 = _listCardOutDeck.Count - 4;
                    for (int i = _listCardOutDeck.Count - 1; i > index1; i--)
                    {
                        Card card = _listCardOutDeck[i];
                        RemoveCardFromDeck(card, i == index1 + 1 ? true : false);
                        _cardIDs.Push(card.CardID);
                        card.gameObject.SetActive(false);
                        card.Reset();
                        MyPoolManager.Instance.Return(card.gameObject);
                    }
                }
                else
                {
                    RemoveCardFromDeck(mainCard);
                    LogicHandler.UndoCardInDeck(undoData, _cardIDs);
                }

                break;
            case UndoData.EPositionType.CardOutDeck:
                Debug.Log("UndoData.EPositionType.CardOutDeck");
                LogicHandler.UndoCardOutDeck(undoData, currentPile, currFoundationPile);
                _listCardOutDeck.Add(mainCard);
                _listCardOutDeckIDs.Add(mainCard.CardID);
                // The returned card becomes the touchable top of the waste again.
                _listCardOutDeck[_listCardOutDeck.Count - 1].AllowTouch = true;
                if (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene)
                {
                    mainCard.transform.SetParent(_foundationContainer.transform, true);
                }
                else
                {
                    mainCard.transform.SetParent(_cardDeckContainer.transform, true);
                }
                mainCard.UpdateSize();
                mainCard.transform.SetAsLastSibling();
                break;
            case UndoData.EPositionType.CardPile:

                Debug.Log("UndoData.EPositionType.CardPile");
                LogicHandler.UndoCardPile(undoData, oldPile, currentPile, currFoundationPile);
                break;
            case UndoData.EPositionType.FoundationPile:
                Debug.Log("UndoData.EPositionType.FoundationPile");
                LogicHandler.UndoFoundationPile(undoData, currentPile, oldFoundationPile, currFoundationPile);
                break;
        }
        _allowTouchCard = true;
        _allowUndo = true;
    }
    /// <summary>
    /// Draws one stock card onto the waste. The card takes slot min(count, 2), the two cards
    /// beneath it shift to slots 1 and 0, and one undo step is recorded, marked as part of a full
    /// three-card draw when isMove3Card is set.
    /// </summary>
    private void MoveCardOutDeck(bool isMove3Card = false)
    {
        _allowTouchCard = true;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_switch");

        // Aiming to draw 3 cards in 1, using this condition
        if (_cardIDs.Count == 0)
        {
            return;
        }
        MySoundManager.Instance.PlaySFX("Sounds/sfx_flip");

        // The slot is min(waste count, 2): an empty waste gives slot 0, one card gives 1, five
        // cards give 2.
        int cardOutDeckIndex = _listCardOutDeck.Count;
        cardOutDeckIndex = cardOutDeckIndex > 2 ? 2 : cardOutDeckIndex;
        Vector3 positionInDeck = GetCardOutDeckPosition(cardOutDeckIndex);

        Card cardOutDeck = MyPoolManager.Instance.Use(_cardPoolName).GetComponent<Card>();
        cardOutDeck.CardID = _cardIDs.Pop();
        cardOutDeck.IsBack = false;
        cardOutDeck.AllowTouch = true;
        cardOutDeck.gameObject.SetActive(true);
        cardOutDeck.OnPointClick = OnCardClick;
        cardOutDeck.OnDragCardDelegate = OnDragCard;
        cardOutDeck.OnEndDragDelegate = OnEndDragCard;
        if (_cardDeckContainer == null)
        {
            cardOutDeck.transform.SetParent(_foundationContainer.transform, true);
        }
        else
        {
            cardOutDeck.transform.SetParent(_cardDeckContainer.transform, true);
        }
        cardOutDeck.transform.localScale = Vector3.one;
        // The card starts at the deck's local position and tweens to its slot; OnCardDeckEndMove
        // snaps it exactly.
        cardOutDeck.transform.localPosition = _cardDeck.transform.localPosition;
        cardOutDeck.transform.SetAsLastSibling();

        cardOutDeck.transform.DOLocalMove(positionInDeck, _timeCardDeckMove, true).onComplete += OnCardDeckEndMove;
        cardOutDeck.UpdateSize();
        cardOutDeck.CardOutDeckIndex = cardOutDeckIndex;
        // With three or more cards already out, the current top two slide to slots 1 and 0. Each
        // callback uses its own copies of the card and slot, because the loop variables change
        // before the tweens end.
        if (_listCardOutDeck.Count >= 3)
        {
            int index = 1;
            for (int i = _listCardOutDeck.Count - 1; i >= _listCardOutDeck.Count - 2; i--)
            {
                Card movingCard = _listCardOutDeck[i];
                int movingIndex = index;
                _listCardOutDeck[i].transform.DOKill();
                _listCardOutDeck[i].transform.localScale = Vector3.one;

                _listCardOutDeck[i].transform.DOLocalMove(GetCardOutDeckPosition(index), _timeCardDeckMove).onComplete += () =>
                {
                    movingCard.transform.localPosition = GetCardOutDeckPosition(movingIndex);
                };
                _listCardOutDeck[i].CardOutDeckIndex = index;
                index--;
            }
        }

        // The previous top card stops being touchable before the new card is added.
        if (_listCardOutDeck.Count > 0)
        {
            _listCardOutDeck[_listCardOutDeck.Count - 1].AllowTouch = false;
        }

        _listCardOutDeckIDs.Add(cardOutDeck.CardID);
        _listCardOutDeck.Add(cardOutDeck);

        UndoData undoData = new UndoData();
        // Recorded after the card was placed at the deck, so undo flies it back there.
        undoData.OldPosition = cardOutDeck.transform.position;
        undoData.OldPositionType = UndoData.EPositionType.CardInDeck;
        undoData.CurrentPositionType = UndoData.EPositionType.CardOutDeck;
        undoData.IsMove3Card = isMove3Card;

        _stackUndo.Push(undoData);
        if (_cardIDs.Count == 0)
        {
            Debug.Log("card deck is zero");
            _cardDeck.ActiveResetMode();
        }

        // Every draw runs the lose check.
        Hint(true);
        Debug.Log("Card Deck size: " + _cardIDs.Count);
    }
    /// <summary>
    /// Shared by draw and undo tweens. It snaps whatever card is on top of the waste when the tween
    /// ends, not necessarily the card that moved.
    /// </summary>
    private void OnCardDeckEndMove()
    {
        Card.IsAllowTouchCard = true;
        Card lastCard = _listCardOutDeck[_listCardOutDeck.Count - 1];
        lastCard.AllowTouch = true;
        lastCard.transform.localPosition = GetCardOutDeckPosition(lastCard.CardOutDeckIndex);
    }
    public void ChangeBackground()
    {
        _imgBackground.sprite = GameController.Instance.GetBackground();
    }
    /// <summary>
    /// Takes a card out of both waste lists and makes the new top visible and touchable. When three
    /// or more remain and isMoveBack is set, the last three are re-slotted to 2, 1 and 0; with five
    /// left, cards 4, 3 and 2 get those slots.
    /// </summary>
    private void RemoveCardFromDeck(Card card, bool isMoveBack = true)
    {
        _listCardOutDeck.Remove(card);
        if (_listCardOutDeck.Count > 0)
        {
            Card lastCard = _listCardOutDeck[_listCardOutDeck.Count - 1];
            lastCard.gameObject.SetActive(true);
            lastCard.AllowTouch = true;
        }
        _listCardOutDeckIDs.Remove(card.CardID);

        // Move more card
        if (_listCardOutDeck.Count < 3 || !isMoveBack) return;
        int currentIndex = _listCardOutDeck.Count - 1;
        int index = 3;
        while (index != 0)
        {
            if (currentIndex < 0)
            {
                break;
            }

            Vector3 desPosition = GetCardOutDeckPosition(index - 1);
            Card card1 = _listCardOutDeck[currentIndex];
            card1.CardOutDeckIndex = index - 1;
            card1.AllowTouch = false;
            card1.transform.DOKill();
            card1.transform.localScale = Vector3.one; // Sometimes: card1 scaling is 2 --> fail.
            card1.transform.DOLocalMove(desPosition, _timeCardDeckMove);
            card1.gameObject.SetActive(true);

            if (currentIndex == _listCardOutDeck.Count - 1)
            {
                card1.AllowTouch = true;
            }
            index--;
            currentIndex--;
        }
    }

    #endregion privates

    #region Override from UIManager : Important
    /// <summary>
    /// Prepares the scene once. It creates the collections, finds buttons, texts and containers by
    /// path, loads pile and card prefabs, picks the deck for the current orientation, collects the
    /// win animations Anim_1 to Anim_10 from the canvas and creates the piles. Every other method
    /// depends on the objects set here.
    /// </summary>
    public override void OnUGUIInit()
    {
        Debug.Log("OnUGUIInit");
        base.OnUGUIInit();
        // Init base variable
        _cardIDs = new Stack<int>();
        _listHintCards = new List<Card>();
        _listCardOutDeck = new List<Card>();
        _listCardOutDeckIDs = new List<int>();
        _listCardAnimations = new List<Card>();
        _listHintAction = new List<Tweener>();
        _listEffectWin = new List<GameObject>();
        _stackUndo = new Stack<UndoData>(); // Use Stack to forget easily, not use List since hard to manage
        // Three sounds, so foundation drops cycle through indices 0, 1 and 2.
        _listFoundationSound = new List<string>()
        {
             "Sounds/sfx_collect1",
             "Sounds/sfx_collect2",
             "Sounds/sfx_collect3",
        };
        _listCoroutines = new List<string>();

        _allowUndo = true;
        _allowHint = true;
        _isDidVisible = false;
        _isShowAd = false;
        _selectedCard = null;
        _allowTouchCard = true;
        _isAutoCompleting = false;
        _cardInDeckPosition = Vector3.zero;
        _currentFoundationSound = 0;

        // Init anim
        _cupAnim = MyUtilities.FindObject(GameObject, "Cup");
        _calendarPopup = MyUtilities.FindObject(GameObject, "CalendarPopup");
        // Update function for custom panel
        _btnSetting = MyUtilities.FindObject(GameObject, "MenuBar/BtnSetting").GetComponent<MyUGUIButton>();
        _btnPlay = MyUtilities.FindObject(GameObject, "MenuBar/BtnPlay").GetComponent<MyUGUIButton>();
        _btnUndo = MyUtilities.FindObject(GameObject, "MenuBar/BtnUndo").GetComponent<MyUGUIButton>();
        _btnBack = MyUtilities.FindObject(GameObject, "MenuBar/BtnBack").GetComponent<MyUGUIButton>();
        _btnHint = MyUtilities.FindObject(GameObject, "MenuBar/BtnHint").GetComponent<MyUGUIButton>();
        _btnAutoComplete = MyUtilities.FindObject(GameObject, "MenuBar/BtnAutoComplete").GetComponent<MyUGUIButton>();
        _btnPanelClick = MyUtilities.FindObject(GameObject, "PanelClick").GetComponent<MyUGUIButton>();
        _btnPanelClick.SetActive(false);

        _topBar = MyUtilities.FindObject(GameObject, "TopBar");

        _foundationContainer = MyUtilities.FindObject(GameObject, "FoundationContainer");
        _cardPileContainer = MyUtilities.FindObject(GameObject, "CardPileContainer");
        _cardMover = MyUtilities.FindObject(GameObject, "CardMover");

        _txtTimes = MyUtilities.FindObject(GameObject, "TopBar/TxtTimes").GetComponent<Text>();
        _txtMoves = MyUtilities.FindObject(GameObject, "TopBar/TxtMoves").GetComponent<Text>();
        _txtHint = MyUtilities.FindObject(GameObject, "txtHint").GetComponent<Text>();
        _txtLevel = MyUtilities.FindObject(GameObject, "TopBar/TxtLevel").GetComponent<Text>();

        _imgBackground = MyUtilities.FindObject(GameObject, "Background").GetComponent<Image>();
        _buttonBack = MyUtilities.FindObject(GameObject, "TopBar/ButtonBack").GetComponent<MyUGUIButton>();

        _prefabfoundationPile = MyResourceManager.LoadPrefab("Prefabs/GamePlayScene/FoundationPile");
        _prefabcardPile = MyResourceManager.LoadPrefab("Prefabs/GamePlayScene/CardPile");
        _prefabcard = MyResourceManager.LoadPrefab("Prefabs/GamePlayScene/Card");

        _txtDailyChallenge = MyUtilities.FindObject(GameObject, "TxtDailyChallenge").GetComponent<Text>();

        // Only landscape has a deck container. In portrait the deck lives in the foundation
        // container and _cardDeckContainer stays null, which changes waste parenting and slot
        // positions elsewhere.
        if (GameController.Instance.IsCheatLandscape || MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlaySceneLandscape)
        {
            _cardDeck = MyUtilities.FindObject(GameObject, "CardDeckContainer/CardDeck").GetComponent<CardDeck>();
            _cardDeckContainer = MyUtilities.FindObject(GameObject, "CardDeckContainer");
        }
        else
        {
            _cardDeck = MyUtilities.FindObject(GameObject, "FoundationContainer/CardDeck").GetComponent<CardDeck>();
        }

        #region winning card animation
        // Ten effects, stored at list indices 0 to 9.
        for (int i = 1; i < 11; i++)
        {
            GameObject obj = MyUtilities.FindObject(MyUGUIManager.Instance.Canvas.gameObject, "Anim_" + i);
            _listEffectWin.Add(obj);
        }
        #endregion

        GameController.Instance.UpdateScale();

        _cardDeck.UpdateSize();
        _cardDeck.UpdateCardBack();
        _cardDeck.gameObject.SetActive(true);


        _cardSize = GameController.Instance.CardSize;
        _topBarSize = _topBar.GetComponent<RectTransform>().sizeDelta;

        _cardPoolName = GameController.Instance.CardPoolName;
        // New empty lists make InitPiles create the piles on every init.
        _listCardPiles = new List<CardPile>();
        _listFoundationPiles = new List<FoundationPile>();

        _cardDeck.NormalImage.sprite = GameController.Instance.GetCardBack();

        InitPiles();
    }
    /// <summary>
    /// Adds button, deck and orientation handlers. OnUGUIExit removes the same set, so enter and
    /// exit must stay paired or handlers would fire twice.
    /// </summary>
    public override void OnUGUIEnter()
    {
        Debug.Log("OnUGUIEnter");
        base.OnUGUIEnter();
        GameObject.SetActive(true);
        _isDidVisible = false;

        ChangeBackground();
        _btnAutoComplete.SetActive(false);

        // Update function for custom panel
        _btnSetting.onClick.AddListener(OnSettingClicked);
        _btnPlay.onClick.AddListener(OnReplayGame);
        _btnUndo.onClick.AddListener(Undo);
        _btnBack.onClick.AddListener(OnButtonHome);
        _btnHint.onClick.AddListener(OnHintClick);
        _btnPanelClick.onClick.AddListener(OnCardMoverClicked);
        _btnAutoComplete.onClick.AddListener(DoAutoComplete);
        _cardDeck.GetComponent<MyUGUIButton>().OnEventPointerUp.AddListener(OnUpCardDeck);

        _buttonBack.onClick.AddListener(OnButtonBack);
        _btnPanelClick.SetActive(false);

        DeviceChange.OnOrientationChange += OnOrientationChanged;
    }
    /// <summary>
    /// Only the first visibility after enter does the work. WinningDeal opens the results popup,
    /// which lays out and loads only when play is chosen; other modes lay out and then restore or
    /// deal.
    /// </summary>
    public override bool OnUGUIVisible()
    {
        GameController.Instance.UpdateScale();
        GameObject.SetActive(true);
        if (!_isDidVisible)
        {
            _isDidVisible = true;
            if (DataManager.GameMode == EGameMode.WinningDeal)
            {
                ShowWinningPopup(true);
            }
            else
            {
                LayoutGame();
                LoadGameState();
            }
        }
        return base.OnUGUIVisible();
    }
    /// <summary>
    /// Time grows only while IsAllowTime is set: a touch sets it, and settings, auto complete and
    /// wins clear it. The label is not refreshed during auto complete.
    /// </summary>
    public override void OnUGUIUpdate(float deltaTime)
    {
        if (GameController.Instance.IsAllowTime)
        {
            _currentTimes += deltaTime;
        }
        if (!_isAutoCompleting)
        {
            OnTimes();
        }

        // The win and lose keys are for development builds only.
        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.W))
        {
            ShowEffectWin();
        }
        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.L))
        {
            DoLoseGame();
        }
    }
    /// <summary>
    /// Saves the table unless the game was won or DoWinGame marked the next entry as a new game;
    /// otherwise it resets the stored state. Then it removes the handlers added in OnUGUIEnter.
    /// </summary>
    public override void OnUGUIExit()
    {
        base.OnUGUIExit();
        _isDidVisible = false;
        // if click on reset then no save game state
        if (!_isWinGame && !GameController.Instance.IsNewGame)
        {
            Debug.Log("SaveGameState(); isWinGame: " + _isWinGame + "IsNewGame: " + GameController.Instance.IsNewGame);
            SaveGameState();
        }
        else
        {
            DataManager.ResetGameState();
        }

        _btnHint.onClick.RemoveListener(OnHintClick);
        _btnUndo.onClick.RemoveListener(Undo);
        _btnPlay.onClick.RemoveListener(OnReplayGame);
        _btnBack.onClick.RemoveListener(OnButtonHome);
        _btnPanelClick.onClick.RemoveListener(OnCardMoverClicked);
        _btnSetting.onClick.RemoveListener(OnSettingClicked);
        _btnAutoComplete.onClick.RemoveListener(DoAutoComplete);
        _cardDeck.GetComponent<MyUGUIButton>().OnEventPointerUp.RemoveListener(OnUpCardDeck);
        _buttonBack.onClick.RemoveListener(OnButtonBack);

        DeviceChange.OnOrientationChange -= OnOrientationChanged;

        //Replay background
        MySoundManager.Instance.PlayBGM("Sounds/bgm", true, 0f);
    }
    /// <summary>
    /// Leaves for the main menu; OnUGUIExit then decides whether to save.
    /// </summary>
    private void OnButtonHome()
    {
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        // Home
        MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene, false);
    }
    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }
    /// <summary>
    /// Does nothing once DoWinGame has run. WinningDeal saves and shows the results popup instead
    /// of leaving, and that popup's play callback reloads the saved table. Other modes go back
    /// through the UI manager.
    /// </summary>
    public override void OnUGUIBackKey()
    {
        if (!_isAllowBack)
        {
            return;
        }

        if (_currentEffectWin != null)
        {
            _currentEffectWin.SetActive(false);
        }

        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        if (DataManager.GameMode != EGameMode.WinningDeal)
        {
            MyUGUIManager.Instance.Back();
        }
        else
        {
            SaveGameState();
            ShowWinningPopup();
        }
    }

    /// <summary>
    /// Same as the back key, without the click sound.
    /// </summary>
    private void OnButtonBack()
    {
        if (!_isAllowBack)
        {
            return;
        }

        if (_currentEffectWin != null)
        {
            _currentEffectWin.SetActive(false);
        }
        if (DataManager.GameMode != EGameMode.WinningDeal)
        {
            MyUGUIManager.Instance.Back();
        }
        else
        {
            SaveGameState();
            ShowWinningPopup();
        }
    }

    /// <summary>
    /// Shows the three stored best times. Play hides the click panel and restores or deals through
    /// LoadGameState; the other callback goes to the main menu. Layout is done only when asked, on
    /// the first visibility.
    /// </summary>
    private void ShowWinningPopup(bool isLayout = false)
    {
        if (isLayout)
        {
            LayoutGame();
        }
        string top1 = GameUtilities.ConvertTime(DataManager.GetBestTime(TopSaveType.Fast));
        string top2 = GameUtilities.ConvertTime(DataManager.GetBestTime(TopSaveType.Medium));
        string top3 = GameUtilities.ConvertTime(DataManager.GetBestTime(TopSaveType.Slow));

        WinningResultPopup popup = (WinningResultPopup)MyUGUIManager.Instance.ShowPopup(EPopupID.WinningResultPopup);
        popup.setData(top1, top2, top3, () =>
        {
            _btnPanelClick.SetActive(false);
            LoadGameState();
        }, () =>
        {
            MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene, false);
        });
    }
    #endregion UIManager

    #region Application state check
    /// <summary>
    /// Saves unless _isEndGame is set, which happens on lose, auto complete and win.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (_isEndGame)
        {
            return; // win game will reset data, don't need to save it
        }
        Debug.Log("OnApplicationQuit");
        SaveGameState();
    }
    #endregion
}
