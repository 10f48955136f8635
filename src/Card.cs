using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// One playing card: its ID (suit * 13 + number - 1), face or back look, place on the table and
/// the touch events it passes to the game.
/// </summary>
public class Card : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler {
    // Events
    public delegate void OnCardClickDelegate(PointerEventData eventData, Card card);
    public delegate void OnCardDragDelegate(PointerEventData eventData, Card card);
    public delegate void OnCardEndDragDelegate(BaseEventData eventData, Card card);

    // The suit order is GameController.GetCardTypeName's order.
    public enum ECardType {
        Spades,
        Clubs,
        Diamonds,
        Hearts
    }

    public enum ECardColorType {
        Black,
        Red
    }

    /// <summary>
    /// Cleared while a card is moving, so no card takes a touch until it lands.
    /// </summary>
    public static bool IsAllowTouchCard = true;

    [SerializeField]
    Image _imgCard;

    [SerializeField]
    Text[] _txtNumbers;

    [SerializeField]
    Image[] _imgSuits;

    [SerializeField]
    GameObject _goHint;

    [SerializeField]
    GameObject _goEffect;

    int _cardID;
    bool _isBack = true;
    OnCardClickDelegate _onPointClick;
    OnCardDragDelegate _onDragCardDelegate;
    OnCardEndDragDelegate _onEndDragDelegate;

    public int CardID {
        get {
            return _cardID;
        }

        set {
            _cardID = value;
            OnCardIdChanged();
        }
    }

    public int CardNumber {
        get {
            return _cardID % 13 + 1;
        }
    }

    public ECardType CardType {
        get {
            return (ECardType)(_cardID / 13);
        }
    }

    public ECardColorType CardColorType {
        get {
            return CardType == ECardType.Spades || CardType == ECardType.Clubs ? ECardColorType.Black : ECardColorType.Red;
        }
    }

    public bool IsBack {
        get {
            return _isBack;
        }

        set {
            _isBack = value;
            OnCardIdChanged();
        }
    }

    public bool AllowTouch {
        get;
        set;
    }

    public CardPile PileContainer {
        get;
        set;
    }

    public int PileIndex {
        get;
        set;
    }

    public FoundationPile FoundationPileContainer {
        get;
        set;
    }

    public int FoundationPileIndex {
        get;
        set;
    }

    /// <summary>
    /// The parent a lifted card goes back to when its drop is refused.
    /// </summary>
    public Transform OldParent {
        get;
        set;
    }

    public Vector3 TouchOffsetDistance {
        get;
        set;
    }

    public Vector2 PositionInCanvas {
        get;
        set;
    }

    /// <summary>
    /// The waste slot (0 to 2) the card shows in.
    /// </summary>
    public int CardOutDeckIndex {
        get;
        set;
    }

    public OnCardClickDelegate OnPointClick {
        get {
            return _onPointClick;
        }

        set {
            _onPointClick = value;
        }
    }

    public OnCardDragDelegate OnDragCardDelegate {
        get {
            return _onDragCardDelegate;
        }

        set {
            _onDragCardDelegate = value;
        }
    }

    public OnCardEndDragDelegate OnEndDragDelegate {
        get {
            return _onEndDragDelegate;
        }

        set {
            _onEndDragDelegate = value;
        }
    }

    public void FlipCard() {
        IsBack = !_isBack;
    }

    public void ChangeCardBack() {
        _imgCard.sprite = GameController.Instance.GetCardBack();
        ShowCorners(false);
    }

    /// <summary>
    /// Redraws the card: the back while face down, else the face of the current theme with its
    /// rank, black for spades and clubs, red for diamonds and hearts.
    /// </summary>
    public void OnCardIdChanged() {
        if (_isBack) {
            ChangeCardBack();
            return;
        }

        _imgCard.sprite = GameController.Instance.GetCardTypeByNumber(CardNumber, (int)CardType);
        ShowCorners(true);
        string rank;
        switch (CardNumber) {
            case 1:
                rank = "A";
                break;
            case 11:
                rank = "J";
                break;
            case 12:
                rank = "Q";
                break;
            case 13:
                rank = "K";
                break;
            default:
                rank = CardNumber.ToString();
                break;
        }
        foreach (Text txtNumber in _txtNumbers) {
            txtNumber.text = rank;
            txtNumber.font = GameController.Instance.GetCardFont();
            txtNumber.fontSize = GameController.Instance.FontSize;
            txtNumber.color = CardColorType == ECardColorType.Black ? new Color(0, 0, 0) : new Color(1, 0, 0);
        }
        foreach (Image imgSuit in _imgSuits) {
            imgSuit.sprite = GameController.Instance.GetCardType((int)CardType, GameController.Instance.CurrentFrontTheme);
        }
    }

    /// <summary>
    /// The rank and suit corners show only on a face-up card.
    /// </summary>
    void ShowCorners(bool isShow) {
        foreach (Text txtNumber in _txtNumbers) {
            txtNumber.gameObject.SetActive(isShow);
        }
        foreach (Image imgSuit in _imgSuits) {
            imgSuit.gameObject.SetActive(isShow);
        }
    }

    public void UpdateSize() {
        GetComponent<RectTransform>().sizeDelta = GameController.Instance.CardSize;
    }

    /// <summary>
    /// A short flash and pulse when the card lands.
    /// </summary>
    public void PlayCardEffect() {
        transform.DOKill();
        transform.localScale = Vector3.one;
        _goEffect.SetActive(true);
        transform.DOScale(1.1f, 0.1f).onComplete += () => {
            transform.DOScale(1f, 0.1f).onComplete += () => {
                _goEffect.SetActive(false);
            };
        };
    }

    public void PlayEffect() {
        _goHint.SetActive(true);
    }

    public void EndHint() {
        _goHint.SetActive(false);
    }

    /// <summary>
    /// Back to the state a pooled card starts from.
    /// </summary>
    public void Reset() {
        transform.DOKill();
        PileContainer = null;
        PileIndex = -1;
        FoundationPileContainer = null;
        FoundationPileIndex = -1;
        OldParent = null;
        IsBack = true;
        EndHint();
        _goEffect.SetActive(false);
    }

    bool IsTouchable() {
        return !_isBack && AllowTouch && IsAllowTouchCard;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (IsTouchable() && _onPointClick != null)
            _onPointClick(eventData, this);
    }

    public void OnDrag(PointerEventData eventData) {
        if (IsTouchable() && _onDragCardDelegate != null)
            _onDragCardDelegate(eventData, this);
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (IsTouchable() && _onEndDragDelegate != null)
            _onEndDragDelegate(eventData, this);
    }
}
