using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tableau column: its cards from the bottom (index 0) to the open end.
/// </summary>
public class CardPile : MonoBehaviour {
    List<Card> _listCards = new List<Card>();

    public List<Card> ListCards {
        get {
            return _listCards;
        }
    }

    public Card LastCard {
        get {
            if (_listCards.Count == 0)
                return null;
            return _listCards[_listCards.Count - 1];
        }
    }

    public int PileIndex {
        get;
        set;
    }

    /// <summary>
    /// The index is taken before the add, so it is the card's zero-based position in this pile.
    /// </summary>
    public void AddCard(Card card) {
        card.PileIndex = _listCards.Count;
        card.PileContainer = this;
        _listCards.Add(card);
    }
}
