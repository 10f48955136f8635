/*
 * Holds the cards placed on one foundation and shows a suit effect when a card lands. AddCard and
 * RemoveCard keep each card's back-reference to this pile and its position in step with the list.
 * PlayEffect switches on one of four child objects found in Awake, so Awake must run before any
 * effect call.
 */
using MyClasses;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FoundationPile : MonoBehaviour
{
    [SerializeField] private List<Card> _listCards;

    private GameObject _prefabClub;
    private GameObject _prefabDiamond;
    private GameObject _prefabHeart;
    private GameObject _prefabSpade;

    public FoundationPile()
    {
        _listCards = new List<Card>();
    }

    public List<Card> ListCards
    {
        get
        {
            return _listCards;
        }
    }

    /// <summary>
    /// Returns null when the pile is empty, which DataManager.SaveFoundationPile uses to skip the
    /// pile.
    /// </summary>
    public Card LastCard
    {
        get
        {
            if (_listCards.Count == 0)
            {
                return null;
            }
            return _listCards[_listCards.Count - 1];
        }
    }

    public int FoundationPileIndex
    {
        get;
        set;
    }

    public void AddCard(Card card)
    {
        // The index is taken before the add, so it equals the card's position in the list; the
        // first card gets 0.
        card.FoundationPileIndex = ListCards.Count;
        card.FoundationPileContainer = this;
        _listCards.Add(card);
    }

    public void RemoveCard(Card card)
    {
        _listCards.Remove(card);
        // -1 and a null container mark the card as off any foundation.
        card.FoundationPileIndex = -1;
        card.FoundationPileContainer = null;
    }
    #region Unity Callback

    private void Awake()
    {
        _prefabClub = MyUtilities.FindObject(gameObject, "Collect_Club");
        _prefabDiamond = MyUtilities.FindObject(gameObject, "Collect_Diamond");
        _prefabHeart = MyUtilities.FindObject(gameObject, "Collect_Heart");
        _prefabSpade = MyUtilities.FindObject(gameObject, "Collect_Spade");
    }

    public void StopAllEffect()
    {
        _prefabClub.SetActive(false);
        _prefabDiamond.SetActive(false);
        _prefabHeart.SetActive(false);
        _prefabSpade.SetActive(false);
    }

    public void PlayEffect(Card card)
    {
        // Hides all four effects first so at most one is visible; a card type matching no case
        // leaves all of them hidden.
        StopAllEffect();
        switch (card.CardType)
        {
            case Card.ECardType.Clubs:
                _prefabClub.SetActive(true);
                break;
            case Card.ECardType.Diamonds:
                _prefabDiamond.SetActive(true);
                break;
            case Card.ECardType.Hearts:
                _prefabHeart.SetActive(true);
                break;
            case Card.ECardType.Spades:
                _prefabSpade.SetActive(true);
                break;
        }
    }
    #endregion
}
