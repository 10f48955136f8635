/*
 * Implements the rule checks, move bookkeeping, hint search, deal generation and undo and teardown
 * helpers for a seven-column solitaire layout built from CardPile and FoundationPile objects. The
 * move methods push an UndoData onto the caller's stack before changing any pile and keep filling
 * it in afterwards, so the pushed entry ends up describing the finished move. To undo a move,
 * FindMainCardUndoData runs first, while the cards are still where the move left them, because it
 * resolves MainCard from the stored indices. The matching Undo method then puts that card back.
 * The shuffle methods fill a single list of card IDs with the shuffled stock first and the column
 * slots after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyClasses;

public class LogicHandler
{
	/// <summary>
	/// Decides whether cardBot may be placed on cardTop, the destination's current last card, where
	/// null means the destination is empty. An empty foundation takes only CardNumber 1; otherwise
	/// the card must have the same CardType and be exactly one higher, e.g. a 5 on a 4. An empty
	/// column takes only 13; otherwise the card must have a different CardColorType and be exactly
	/// one lower, e.g. a 7 on an 8. A null cardBot is never a legal move.
	/// </summary>
	public static bool IsRightMove(Card cardTop, Card cardBot, bool isInFoundationPile = false, bool isCheckHint = false)
	{
		bool isRight = false;

		if (cardBot == null)
		{
			return false;
		}

		if (isInFoundationPile)
		{
			// Outside hint checks, a card in a column can go to a foundation only if it is that
			// column's last card; hint search passes isCheckHint to test buried cards too.
			if (cardBot.PileContainer != null && !isCheckHint && cardBot != cardBot.PileContainer.LastCard)
			{
				return false;
			}
			if (cardTop == null && cardBot.CardNumber == 1)
			{
				isRight = true;
			}
			else if (cardTop != null && cardBot.CardType == cardTop.CardType && (cardBot.CardNumber - cardTop.CardNumber == 1))
			{
				isRight = true;
			}
		}
		else
		{
			if (cardTop == null && cardBot.CardNumber == 13)
			{
				isRight = true;
			}
			else if (cardTop != null && cardTop.CardColorType != cardBot.CardColorType && (cardTop.CardNumber - cardBot.CardNumber == 1))
			{
				isRight = true;
			}
		}


		return isRight;
	}

	/// <summary>
	/// Tests cardBot against the last card of each foundation and stops at the first that accepts
	/// it; an empty list gives false.
	/// </summary>
	public static bool IsRightMove(Card cardBot, List<FoundationPile> foundationPiles, bool isCheckHint = false)
	{
		for (int i = 0; i < foundationPiles.Count; i++)
		{
			if (IsRightMove(foundationPiles[i].LastCard, cardBot, true, isCheckHint))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the index of the first column whose last card accepts cardBot, or -1; an empty
	/// column matches only a 13.
	/// </summary>
	public static int IsRightMove(Card cardBot, List<CardPile> cardPiles)
	{
		for (int i = 0; i < cardPiles.Count; i++)
		{
			if (IsRightMove(cardPiles[i].LastCard, cardBot, false))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Same test as the foundation-list overload with isCheckHint false, so a card buried in a
	/// column is rejected.
	/// </summary>
	public static bool IsRightMoveToFoundation(Card card, List<FoundationPile> foundationPiles)
	{
		for (int i = 0; i < foundationPiles.Count; i++)
		{
			if (IsRightMove(foundationPiles[i].LastCard, card, true, false))
			{
				return true;
			}
		}

		return false;
	}
	
	#region Move card

	/// <summary>
	/// Moves selectedCard onto cardPile, and when it comes from a column, also every card stacked
	/// above it. The UndoData is pushed before the piles change; since it is a reference, fields
	/// set afterwards (OldPositionType, CurrentCardPileIndex, IsTopCardBack) still reach the
	/// stacked entry.
	/// </summary>
	public static UndoData MoveCardToPile(Card selectedCard, CardPile cardPile, Stack<UndoData> stackUndo)
	{
		UndoData undoData = new UndoData();
		undoData.IsTopCardBack = false;
		undoData.CurrentPositionType = UndoData.EPositionType.CardPile;
		undoData.OldPositionType = UndoData.EPositionType.CardPile;

		if (selectedCard.PileContainer != null)
		{
			undoData.OldPile = selectedCard.PileContainer.PileIndex;
			undoData.OldCardPileIndex = selectedCard.PileIndex;
		}

		undoData.CurrPile = cardPile.PileIndex;

		if (selectedCard.FoundationPileContainer != null)
		{
			undoData.OldFoundationPile = selectedCard.FoundationPileContainer.FoundationPileIndex;
			undoData.OldFoundationPileIndex = selectedCard.FoundationPileIndex;
		}

		stackUndo.Push(undoData);

		// A card leaving a foundation moves alone and is unlinked from the foundation before
		// AddCard, so it is never listed in both.
		if (selectedCard.FoundationPileContainer != null)
		{
			selectedCard.FoundationPileContainer.ListCards.Remove(selectedCard);
			selectedCard.FoundationPileContainer = null;
			selectedCard.FoundationPileIndex = -1;

			undoData.OldPositionType = UndoData.EPositionType.FoundationPile;
			// The destination count before adding is the index the card lands at; undo reads the
			// card back from this index.
			undoData.CurrentCardPileIndex = cardPile.ListCards.Count;
			cardPile.AddCard(selectedCard);
			PrintListCard(cardPile);
			return undoData;
		}

		// With neither a column nor a foundation container, the card is recorded as coming from
		// the out-of-deck cards.
		if (selectedCard.PileContainer == null)
		{
			undoData.OldPositionType = UndoData.EPositionType.CardOutDeck;
			undoData.CurrentCardPileIndex = cardPile.ListCards.Count;
			cardPile.AddCard(selectedCard);
			PrintListCard(cardPile);
			return undoData;
		}

		CardPile oldCardPile = selectedCard.PileContainer;
		if (oldCardPile != null)
		{
			int index = selectedCard.PileIndex;
			int j = 0;
			PrintListCard(oldCardPile);
			PrintListCard(cardPile);
			// Example: the destination holds 5 cards and the run starts at source index 4 of 7, so
			// CurrentCardPileIndex is 5 and three cards land at 5, 6 and 7.
			undoData.CurrentCardPileIndex = cardPile.ListCards.Count;
			// Cards are copied in order first and removed afterwards with RemoveRange, because
			// removing inside the loop would shift the indices being read; j ends as the run
			// length.
			for (int i = index; i < oldCardPile.ListCards.Count; i++)
			{
				j++;

				Card card = oldCardPile.ListCards[i];
				cardPile.AddCard(card);
			}

			oldCardPile.ListCards.RemoveRange(index, j);

			// If the move exposed a face-down card, it is turned up, and IsTopCardBack lets undo
			// turn it face down again.
			if (oldCardPile.LastCard != null && oldCardPile.LastCard.IsBack)
			{
				oldCardPile.LastCard.FlipCard();
				undoData.IsTopCardBack = true;
			}
			PrintListCard(oldCardPile);
			PrintListCard(cardPile);
		}

		return undoData;
	}

	/// <summary>
	/// Moves one card onto foundationPile from a column, another foundation or the out-of-deck
	/// cards, and pushes its UndoData before any pile changes.
	/// </summary>
	public static UndoData MoveCardToFoundationPile(Card selectedCard, FoundationPile foundationPile, Stack<UndoData> stackUndo)
	{
		UndoData undoData = new UndoData();
		undoData.CurrentPositionType = UndoData.EPositionType.FoundationPile;
		undoData.OldPositionType = UndoData.EPositionType.CardPile;
		undoData.CurrFoundationPile = foundationPile.FoundationPileIndex;

		if (selectedCard.FoundationPileContainer != null)
		{
			undoData.OldFoundationPile = selectedCard.FoundationPileContainer.FoundationPileIndex;
		}

		undoData.OldFoundationPileIndex = selectedCard.FoundationPileIndex;

		if (selectedCard.PileContainer != null)
		{
			undoData.OldPile = selectedCard.PileContainer.PileIndex;
			undoData.OldCardPileIndex = selectedCard.PileIndex;
		}

		stackUndo.Push(undoData);

		if (selectedCard.PileContainer != null)
		{
			undoData.OldPositionType = UndoData.EPositionType.CardPile;
			selectedCard.PileContainer.ListCards.Remove(selectedCard);

			// LastCard is read after the removal, so it is the newly exposed card, not the one
			// being moved.
			var lastCard = selectedCard.PileContainer.LastCard;
			if (lastCard != null && lastCard.IsBack)
			{
				lastCard.FlipCard();
				undoData.IsTopCardBack = true;
			}
		}
		else if (selectedCard.FoundationPileContainer != null && selectedCard.FoundationPileContainer.ListCards.Count > 0)
		{
			// A foundation container with no cards falls through to the out-of-deck branch below.
			undoData.OldPositionType = UndoData.EPositionType.FoundationPile;
			selectedCard.FoundationPileContainer.ListCards.Remove(selectedCard);
		}
		else
		{
			undoData.OldPositionType = UndoData.EPositionType.CardOutDeck;
		}

		// Column links are cleared here so the card no longer points at its old column once it
		// sits on the foundation.
		selectedCard.PileContainer = null;
		selectedCard.PileIndex = -1;
		foundationPile.AddCard(selectedCard);

		PrintListCard(foundationPile);

		return undoData;
	}

	#endregion

	#region Check hint

	/// <summary>
	/// Looks for a face-up card in currCardPile that can move, together with everything above it,
	/// onto nextCardPile's last card. Returns (that card's PileIndex, the target's PileIndex), with
	/// -1 as the target when nextCardPile is empty, or (-1, -1) when nothing fits. Scanning upward
	/// from index 0 makes the deepest fitting card, and so the longest run, the one suggested.
	/// </summary>
	public static Vector2 CheckHintCardPiles(CardPile currCardPile, CardPile nextCardPile)
	{
		// A column whose bottom card is a 13 is never suggested for an empty column, because the
		// move would only relocate a column that already starts with a 13.
		if (currCardPile.ListCards.Count > 0 && currCardPile.ListCards[0].CardNumber == 13 && nextCardPile.LastCard == null)
		{
			return new Vector2(-1f, -1f);
		}

		for (int i = 0; i < currCardPile.ListCards.Count; i++)
		{
			Card cardBot = currCardPile.ListCards[i];
			if (cardBot.IsBack)
			{
				continue;
			}

			// The target card does not depend on i, so a face-down last card in nextCardPile makes
			// every pass continue and the result is (-1, -1).
			Card cardTop = nextCardPile.LastCard;
			if (cardTop != null && cardTop.IsBack)
			{
				continue;
			}

			if (IsRightMove(cardTop, cardBot))
			{
				return new Vector2(cardBot.PileIndex, cardTop == null ? -1 : cardTop.PileIndex);
			}
		}

		return new Vector2(-1f, -1f);
	}

	/// <summary>
	/// Finds a move that uncovers a card for a foundation. For each column it checks adjacent pairs
	/// from the top down. When the face-up card at j could go to a foundation (in hint mode, so it
	/// may be buried) and the card at j+1 fits some column, it returns (column i, j+1, target
	/// column, target's last PileIndex). Columns with fewer than two cards are skipped because j
	/// starts at Count-2.
	/// </summary>
	public static Vector4 CheckHintCardPiles(List<FoundationPile> foundationPiles, List<CardPile> cardPiles)
	{
		for (int i = 0; i < cardPiles.Count; i++)
		{
			CardPile cardPileBot = cardPiles[i];
			for (int j = cardPileBot.ListCards.Count - 2; j >= 0; j--)
			{
				Card cardBot = cardPileBot.ListCards[j];
				Card cardTop = cardPileBot.ListCards[j + 1];

				if (cardBot.IsBack)
				{
					continue;
				}

				if (IsRightMove(cardBot, foundationPiles, true))
				{
					int cardPilePosition = IsRightMove(cardTop, cardPiles);
					if (cardPilePosition >= 0)
					{
						return new Vector4(i, j + 1, cardPilePosition, cardPiles[cardPilePosition].LastCard.PileIndex);
					}
				}
			}
		}

		return new Vector4(-1, -1, -1, -1);
	}

	/// <summary>
	/// Suggests moving the column's last card to this foundation and returns (its PileIndex, 0) or
	/// (-1, -1); an empty column yields a null card, which IsRightMove rejects.
	/// </summary>
	public static Vector2 CheckHintFoundationPiles(CardPile cardPile, FoundationPile foundationPile)
	{
		Card cardLastPileBot = cardPile.LastCard;
		if (IsRightMove(foundationPile.LastCard, cardLastPileBot, true))
		{
			return new Vector2(cardLastPileBot.PileIndex, 0);
		}

		return new Vector2(-1f, -1f);
	}

	#endregion
	public static void PrintListCard(CardPile cardPile)
	{
		string debug = string.Empty;

		for (int i = 0; i < cardPile.ListCards.Count; i++)
		{
			Card card = cardPile.ListCards[i];
			debug += card.CardNumber + " - ";
		}
	}
	public static void PrintListCard(FoundationPile foundationPile)
	{
		string debug = string.Empty;

		for (int i = 0; i < foundationPile.ListCards.Count; i++)
		{
			Card card = foundationPile.ListCards[i];
			debug += card.CardNumber + " - ";
		}
	}

	/// <summary>
	/// Without isReverse, the last list item ends on top of the stack; with it, the first item
	/// does. For [1,2,3], Pop returns 3 first, or 1 with isReverse.
	/// </summary>
	public static Stack<int> ListToStack(List<int> list, bool isReverse = false)
	{
		var stack = new Stack<int>();
		if (isReverse)
		{
			for (int i = list.Count - 1; i >= 0; i--)
			{
				stack.Push(list[i]);
			}
		}
		else
		{
			for (int i = 0; i < list.Count; i++)
			{
				stack.Push(list[i]);
			}
		}

		return stack;
	}

	/// <summary>
	/// Recursively sums 1 through number, e.g. 7 gives 28; the recursion stops only at 0 or 1, so
	/// the input must be non-negative.
	/// </summary>
	private static int SumNumber(int number)
	{
		if (number == 0)
		{
			return 0;
		}

		if (number == 1)
		{
			return 1;
		}

		return number + SumNumber(number - 1);
	}

	/// <summary>
	/// Builds a stack of the column numbers 0 to 6 after seven random position swaps, where a swap
	/// may pick the same position twice; the last list item ends on top.
	/// </summary>
	private static Stack<int> CreateStackPile()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < 7; i++)
		{
			list.Add(i);
		}

		for (int i = 0; i < 7; i++)
		{
			int rand1 = UnityEngine.Random.Range(0, list.Count);
			int rand2 = UnityEngine.Random.Range(0, list.Count);
			int tmp = list[rand1];
			list[rand1] = list[rand2];
			list[rand2] = tmp;
		}

		var stack = new Stack<int>();
		for (int i = 0; i < list.Count; i++)
		{
			stack.Push(list[i]);
		}

		return stack;
	}

	/// <summary>
	/// Shuffles in place by walking n down from the end and swapping each slot with a random slot
	/// at or before it; the integer Range's upper bound is exclusive, hence n + 1. Lists of 0 or 1
	/// items are left unchanged.
	/// </summary>
	public static void ShuffleCardID(List<int> listID)
	{
		//Knuth shuffle algorithm :: courtesy of Wikipedia :)
		int n = listID.Count;
		while (n > 1)
		{
			n--;
			int randomIndex = UnityEngine.Random.Range(0, n + 1);
			int tmp = listID[randomIndex];
			listID[randomIndex] = listID[n];
			listID[n] = tmp;
		}
	}

	/// <summary>
	/// Refills listID with a deal: the column slots are filled under placement rules and the
	/// remaining IDs form the stock. IDs come in four blocks of 13, and offset 12 (12 + 13i),
	/// offset 0 (13i) and offsets 1 to 7 of each block are placed by separate rules.
	/// </summary>
	public static void ShuffleNewCard(List<int> listID)
	{
		// The layout is rebuilt from scratch: 52 IDs, with the 28 column slots (1+2+...+7)
		// appended after the shuffled stock.
		listID.Clear();

		// tmpListPile holds column i as i + 1 slots, with -1 marking an empty slot; listPileRandom
		// lists the columns that may still take cards.
		List<int> listPileRandom = new List<int>();
		List<List<int>> tmpListPile = new List<List<int>>();
		for (int i = 0; i < 7; i++)
		{
			List<int> myList = new List<int>();
			tmpListPile.Add(myList);

			for (int j = 0; j < i + 1; j++)
			{
				myList.Add(-1);
			}

			listPileRandom.Add(i);
		}

		// On a coin flip, each block's offset-12 ID goes into one of the last two slots of a
		// random column; otherwise, or if that slot is taken, it goes to the stock. Example:
		// column 4 has 5 slots, so minIndex is 3 and the slot is 3 or 4; for column 0, minIndex is
		// clamped to 0.
		for (int i = 0; i < 4; i++)
		{
			int rank = 12 + i * 13;
			if (UnityEngine.Random.Range(0, 2) == 1)
			{
				int randomCardPile = UnityEngine.Random.Range(0, tmpListPile.Count);
				int minIndex = tmpListPile[randomCardPile].Count - 2;
				minIndex = minIndex < 0 ? 0 : minIndex;

				int randomIndex = UnityEngine.Random.Range(minIndex, tmpListPile[randomCardPile].Count);
				if (tmpListPile[randomCardPile][randomIndex] != -1)
				{
					listID.Add(rank);
				}
				else
				{
					tmpListPile[randomCardPile][randomIndex] = rank;
				}
			}
			else
			{
				listID.Add(rank);
			}
		}


		// Offset-0 IDs follow the same rule.
		for (int i = 0; i < 4; i++)
		{
			if (UnityEngine.Random.Range(0, 2) == 1)
			{
				int randomCardPile = UnityEngine.Random.Range(0, tmpListPile.Count);
				int minIndex = tmpListPile[randomCardPile].Count - 2;
				minIndex = minIndex < 0 ? 0 : minIndex;

				int pileSize = tmpListPile[randomCardPile].Count;
				int randomIndex = UnityEngine.Random.Range(minIndex, pileSize);
				if (tmpListPile[randomCardPile][randomIndex] != -1)
				{
					listID.Add(i * 13);
				}
				else
				{
					tmpListPile[randomCardPile][randomIndex] = i * 13;
				}

				// If the column's minIndex slot now holds an offset-0 ID and its last slot an
				// offset-12 ID, the two swap places, leaving the offset-0 ID in the last slot.
				// Empty slots hold -1, and -1 % 13 is -1 in C#, so they never match; a one-slot
				// column cannot meet both tests with its single value.
				if (tmpListPile[randomCardPile][minIndex] % 13 == 0 && tmpListPile[randomCardPile][pileSize - 1] % 13 == 12)
				{
					int rank = tmpListPile[randomCardPile][minIndex];
					tmpListPile[randomCardPile][minIndex] = tmpListPile[randomCardPile][pileSize - 1];
					tmpListPile[randomCardPile][pileSize - 1] = rank;
				}
			}
			else
			{
				listID.Add(i * 13);
			}
		}

		// listNumber gets offsets 1 to 11 of all four blocks, 44 IDs. listTopPile gets, for each
		// offset 1 to 7, one ID from block 0 or 1 and one from block 2 or 3, making 14 distinct
		// IDs.
		List<int> listNumber = new List<int>();
		List<int> listTopPile = new List<int>();

		for (int i = 1; i < 12; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				listNumber.Add(i + 13 * j);
			}
		}

		for (int i = 1; i < 8; i++)
		{
			listTopPile.Add(i + 13 * UnityEngine.Random.RandomRange(0, 2));
			listTopPile.Add(i + 13 * UnityEngine.Random.RandomRange(2, 4));
		}

		// Removes the 14 listTopPile IDs from listNumber, leaving 30; i steps back after RemoveAt
		// so the item shifted into position i is still checked.
		for (int i = 0; i < listNumber.Count; i++)
		{
			for (int j = 0; j < listTopPile.Count; j++)
			{
				if (listNumber[i] == listTopPile[j])
				{
					listNumber.RemoveAt(i);
					i--;
					break;
				}
			}
		}

		// listTopPile IDs are drawn at random. The column comes from listPileRandom starting at
		// its third entry, and the slot from below the column's last two, e.g. 0 to 4 in the
		// 7-slot column. If that slot is taken, the ID goes to the column's first free slot; if
		// the column is full, it is dropped from listPileRandom and the ID goes to the stock.
		while (listTopPile.Count > 0)
		{
			int rank = listTopPile[UnityEngine.Random.Range(0, listTopPile.Count)];
			listTopPile.Remove(rank);

			if (listPileRandom.Count == 0)
			{
				listID.Add(rank);
			}
			else
			{
				int pileNumber = listPileRandom[UnityEngine.Random.Range(2, listPileRandom.Count)];
				int pileIndex = UnityEngine.Random.Range(0, tmpListPile[pileNumber].Count - 2);
				List<int> cardPile = tmpListPile[pileNumber];
				if (cardPile[pileIndex] == -1)
				{
					cardPile[pileIndex] = rank;
				}
				else
				{
					bool isRemove = true;
					for (int i = 0; i < cardPile.Count; i++)
					{
						if (cardPile[i] == -1)
						{
							cardPile[i] = rank;
							isRemove = false;
							break;
						}
					}

					if (isRemove)
					{
						listPileRandom.Remove(pileNumber);
						listID.Add(rank);
					}
				}
			}
		}

		// The remaining 30 IDs are spread the same way over any listed column and any slot; once
		// no column is listed, they all go to the stock.
		while (listNumber.Count > 0)
		{
			int rank = listNumber[UnityEngine.Random.Range(0, listNumber.Count)];

			listNumber.Remove(rank);

			if (listPileRandom.Count == 0)
			{
				listID.Add(rank);
			}
			else
			{
				int pileNumber = listPileRandom[UnityEngine.Random.Range(0, listPileRandom.Count)];
				int pileIndex = UnityEngine.Random.Range(0, tmpListPile[pileNumber].Count);
				List<int> cardPile = tmpListPile[pileNumber];
				if (cardPile[pileIndex] == -1)
				{
					cardPile[pileIndex] = rank;
				}
				else
				{
					bool isRemove = true;
					for (int i = 0; i < cardPile.Count; i++)
					{
						if (cardPile[i] == -1)
						{
							cardPile[i] = rank;
							isRemove = false;
							break;
						}
					}

					if (isRemove)
					{
						listPileRandom.Remove(pileNumber);
						listID.Add(rank);
					}
				}
			}
		}

		//Knuth shuffle algorithm :: courtesy of Wikipedia :)
		int n = listID.Count;
		while (n > 1)
		{
			n--;
			int randomIndex = UnityEngine.Random.Range(0, n + 1);
			int tmp = listID[randomIndex];
			listID[randomIndex] = listID[n];
			listID[n] = tmp;
		}

		// Columns are appended from 6 down to 0, each from its last slot to its first, so listID
		// ends with column 0's single slot.
		for (int i = tmpListPile.Count - 1; i >= 0; i--)
		{
			for (int j = tmpListPile[i].Count - 1; j >= 0; j--)
			{
				listID.Add(tmpListPile[i][j]);
			}
		}
	}

	/// <summary>
	/// Builds a deal in the same shape as ShuffleNewCard with fewer rules: offset-0 IDs are placed
	/// by coin flip, then the 48 IDs of offsets 1 to 12 are spread over free column slots.
	/// cardCount counts those 48 and is only logged.
	/// </summary>
	public static void ShuffleNewCard_Backup(List<int> listID)
	{
		listID.Clear();

		List<int> listPileRandom = new List<int>();
		List<List<int>> tmpListPile = new List<List<int>>();
		for (int i = 0; i < 7; i++)
		{
			List<int> myList = new List<int>();
			tmpListPile.Add(myList);

			for (int j = 0; j < i + 1; j++)
			{
				myList.Add(-1);
			}

			listPileRandom.Add(i);
		}

		for (int i = 0; i < 4; i++)
		{
			Debug.Log("Random ace");
			if (UnityEngine.Random.Range(0, 2) == 1)
			{
				int randomCardPile = UnityEngine.Random.Range(0, tmpListPile.Count);
				Debug.Log("pileNumber: " + randomCardPile);
				int randomIndex = UnityEngine.Random.Range(0, tmpListPile[randomCardPile].Count);
				Debug.Log("pileIndex: " + randomIndex);

				// In columns 4 to 6, a slot index of 3 or less is rerolled into the upper half;
				// e.g. column 5, with 6 slots, rerolls into 3 to 5.
				if (randomIndex <= 3 && randomCardPile > 3)
				{
					randomIndex = UnityEngine.Random.Range(tmpListPile[randomCardPile].Count / 2, tmpListPile[randomCardPile].Count);
				}

				if (tmpListPile[randomCardPile][randomIndex] != -1)
				{
					listID.Add(i * 13);
				}
				else
				{
					tmpListPile[randomCardPile][randomIndex] = i * 13;
				}
			}
			else
			{
				listID.Add(i * 13);
			}
		}


		int cardCount = 0;
		List<int> listRank = new List<int>();
		for (int i = 1; i < 13; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				listRank.Add(i + j * 13);
			}
		}

		while (listRank.Count > 0)
		{
			cardCount++;
			int rank = listRank[UnityEngine.Random.Range(0, listRank.Count)];
			listRank.Remove(rank);

			if (listPileRandom.Count == 0)
			{
				listID.Add(rank);
			}
			else
			{
				int pileNumber = listPileRandom[UnityEngine.Random.Range(0, listPileRandom.Count)];
				int pileIndex = UnityEngine.Random.Range(0, tmpListPile[pileNumber].Count);
				List<int> cardPile = tmpListPile[pileNumber];
				if (cardPile[pileIndex] == -1)
				{
					cardPile[pileIndex] = rank;
				}
				else
				{
					bool isRemove = true;
					for (int i = 0; i < cardPile.Count; i++)
					{
						Debug.Log("Pile number: " + pileNumber + " - id: " + cardPile[i]);
						if (cardPile[i] == -1)
						{
							cardPile[i] = rank;
							isRemove = false;
							break;
						}
					}

					if (isRemove)
					{
						Debug.Log("Remove pile: " + pileNumber);
						listPileRandom.Remove(pileNumber);
						listID.Add(rank);
					}
				}
			}
		}

		Debug.Log("Card count: " + cardCount);

		//Knuth shuffle algorithm :: courtesy of Wikipedia :)
		int n = listID.Count;
		while (n > 1)
		{
			n--;
			int randomIndex = UnityEngine.Random.Range(0, n + 1);
			int tmp = listID[randomIndex];
			listID[randomIndex] = listID[n];
			listID[n] = tmp;
		}

		for (int i = tmpListPile.Count - 1; i >= 0; i--)
		{
			for (int j = tmpListPile[i].Count - 1; j >= 0; j--)
			{
				listID.Add(tmpListPile[i][j]);
			}
		}
	}

	#region Undo

	/// <summary>
	/// Sets MainCard, the card an undo acts on, from indices stored at move time. It must therefore
	/// run before the Undo methods that read MainCard, while the cards are still where the move
	/// left them. An OldPositionType not handled below, such as RefreshCardDeck, leaves MainCard
	/// null.
	/// </summary>
	public static void FindMainCardUndoData(UndoData undoData, List<Card> cardsOutDeck, List<FoundationPile> foundationPiles, List<CardPile> cardPiles)
	{
		undoData.MainCard = null;
		switch (undoData.OldPositionType)
		{
			case UndoData.EPositionType.CardInDeck:
				// For a draw, the card to take back is the last out-of-deck card; if there is
				// none, MainCard stays null.
				if (cardsOutDeck.Count > 0)
				{
					undoData.MainCard = cardsOutDeck[cardsOutDeck.Count - 1];
				}
				break;
			case UndoData.EPositionType.CardOutDeck:
				if (undoData.CurrentPositionType == UndoData.EPositionType.CardPile)
				{
					Debug.Log("UndoData.EPositionType.CardOutDeck: " + undoData.CurrPile);
					Debug.Log("UndoData.EPositionType.CardOutDeck: " + cardPiles[undoData.CurrPile].ListCards.Count);
					Debug.Log("UndoData.EPositionType.CardOutDeck: " + undoData.CurrentCardPileIndex);
					// CurrentCardPileIndex was the destination count before the move, so this
					// index holds the moved card itself.
					undoData.MainCard = cardPiles[undoData.CurrPile].ListCards[undoData.CurrentCardPileIndex];
				}
				else if (undoData.CurrentPositionType == UndoData.EPositionType.FoundationPile)
				{
					undoData.MainCard = foundationPiles[undoData.CurrFoundationPile].LastCard;
				}
				break;
			case UndoData.EPositionType.CardPile:
				Debug.Log("UndoData.EPositionType.CardPile:");

				// OldPosition is the world position the card returns to: one spacing below the old
				// column's current last card, or the column's own position if it is empty. The
				// face-down spacing applies when that card will be turned back face down; outside
				// the gameplay scene the spacing is _cardSpacingY scaled by _spacingYRatio.
				if (cardPiles[undoData.OldPile].LastCard != null)
				{
					Card lastCard = cardPiles[undoData.OldPile].LastCard;

					Vector3 position = lastCard.transform.position;
					if (MyClasses.UI.MyUGUIManager.Instance.CurrentScene.ID == MyClasses.UI.ESceneID.GamePlayScene)
					{
						if (undoData.IsTopCardBack)
						{
							position.y -= GameplayScene._cardBackSpacingY;
						}
						else
						{
							position.y -= GameplayScene._cardSpacingY;
						}
					}
					else
					{
						position.y -= GameplayScene._cardSpacingY * GameplayScene._spacingYRatio;
					}

					undoData.OldPosition = position;
				}
				else
				{
					undoData.OldPosition = cardPiles[undoData.OldPile].transform.position;
				}

				if (undoData.CurrentPositionType == UndoData.EPositionType.FoundationPile)
				{
					undoData.MainCard = foundationPiles[undoData.CurrFoundationPile].LastCard;
				}
				else if (undoData.CurrentPositionType == UndoData.EPositionType.CardPile)
				{
					Debug.Log("UndoData.EPositionType.CardPile: " + undoData.CurrPile);
					Debug.Log("UndoData.EPositionType.CardPile: " + cardPiles[undoData.CurrPile].ListCards.Count);
					Debug.Log("UndoData.EPositionType.CardPile: " + undoData.CurrentCardPileIndex);
					// For a run moved between columns, this is the lowest card of the run.
					undoData.MainCard = cardPiles[undoData.CurrPile].ListCards[undoData.CurrentCardPileIndex];
				}

				break;
			case UndoData.EPositionType.FoundationPile:
				Debug.Log("UndoData.EPositionType.FoundationPile:");
				if (undoData.CurrentPositionType == UndoData.EPositionType.CardPile)
				{
					undoData.MainCard = cardPiles[undoData.CurrPile].ListCards[undoData.CurrentCardPileIndex];
				}
				else if (undoData.CurrentPositionType == UndoData.EPositionType.FoundationPile)
				{
					undoData.MainCard = foundationPiles[undoData.CurrFoundationPile].ListCards[undoData.CurrentFoundationPileIndex];
				}

				break;
		}
	}

	/// <summary>
	/// Takes back a draw: the card's ID goes back on top of the deck stack so the next draw yields
	/// it again. The ID is read before the card object is hidden, reset and returned to the pool.
	/// </summary>
	public static void UndoCardInDeck(UndoData undoData, Stack<int> cardInDeckIDs)
	{
		Debug.Log("UndoCardInDeck");

		cardInDeckIDs.Push(undoData.MainCard.CardID);

		undoData.MainCard.gameObject.SetActive(false);
		undoData.MainCard.Reset();
		MyPoolManager.Instance.Return(undoData.MainCard.gameObject);
	}

	/// <summary>
	/// Unlinks MainCard from the column or foundation it was moved to and makes it touchable again;
	/// only the pile parameter matching CurrentPositionType is used, and this method does not add
	/// the card to any out-of-deck list.
	/// </summary>
	public static void UndoCardOutDeck(UndoData undoData, CardPile currPile, FoundationPile currFoundationPile)
	{
		Debug.Log("UndoCardOutDeck");

		Card card = undoData.MainCard;

		if (undoData.CurrentPositionType == UndoData.EPositionType.CardPile)
		{
			currPile.ListCards.Remove(card);
			card.PileContainer = null;
			card.PileIndex = -1;
		}
		else if (undoData.CurrentPositionType == UndoData.EPositionType.FoundationPile)
		{
			currFoundationPile.ListCards.Remove(card);
			card.FoundationPileIndex = -1;
			card.FoundationPileContainer = null;
		}

		card.AllowTouch = true;
	}

	/// <summary>
	/// Returns a card or a run to oldPile. topCard is read before anything is added, so it is the
	/// card the moved one must sit on, or null if oldPile was empty.
	/// </summary>
	public static void UndoCardPile(UndoData undoData, CardPile oldPile, CardPile currPile, FoundationPile currFoundationPile)
	{
		Card topCard = oldPile.LastCard;
		Card card = undoData.MainCard;
		if (undoData.CurrentPositionType == UndoData.EPositionType.FoundationPile)
		{
			Debug.Log("CurrentPositionType == UndoData.EPositionType.FoundationPile");
			currFoundationPile.ListCards.Remove(card);
			card.FoundationPileContainer = null;
			card.FoundationPileIndex = -1;
			oldPile.AddCard(card);
		}
		else if (undoData.CurrentPositionType == UndoData.EPositionType.CardPile)
		{
			Debug.Log("CurrentPositionType == UndoData.EPositionType.CardPile");
			// card.PileIndex is the card's position in currPile; it and every card above it are
			// appended to oldPile in order, then removed with one RemoveRange, as in
			// MoveCardToPile.
			var index = card.PileIndex;
			int j = 0;
			for (int i = index; i < currPile.ListCards.Count; i++)
			{
				Card tmpCard = currPile.ListCards[i];
				oldPile.AddCard(tmpCard);
				j++;
			}

			currPile.ListCards.RemoveRange(index, j);
		}

		// Undoes the flip the move made when it exposed topCard.
		if (undoData.IsTopCardBack && topCard != null)
		{
			topCard.IsBack = true;
		}

		// The card is parented to the previous card, or to the column if it was empty;
		// worldPositionStays keeps its current on-screen position.
		if (topCard == null)
		{
			card.transform.SetParent(oldPile.transform, true);
		}
		else
		{
			card.transform.SetParent(topCard.transform, true);
		}

		card.UpdateSize();
		card.transform.SetAsLastSibling();
	}

	/// <summary>
	/// Returns MainCard to oldFoundationPile from a column or another foundation and reparents it
	/// there, keeping its world position.
	/// </summary>
	public static void UndoFoundationPile(UndoData undoData, CardPile currPile, FoundationPile oldFoundationPile, FoundationPile currFoundationPile)
	{
		Debug.Log("EPositionType.FoundationPile");

		var card = undoData.MainCard;
		if (undoData.CurrentPositionType == UndoData.EPositionType.CardPile)
		{
			currPile.ListCards.Remove(card);
			card.PileIndex = -1;
			card.PileContainer = null;
			oldFoundationPile.AddCard(card);
		}
		else if (undoData.CurrentPositionType == UndoData.EPositionType.FoundationPile)
		{
			currFoundationPile.ListCards.Remove(card);
			oldFoundationPile.AddCard(card);
		}

		card.transform.SetParent(oldFoundationPile.transform, true);
		card.transform.SetAsLastSibling();
		card.UpdateSize();
	}

	/// <summary>
	/// Hides, resets and pools every column card from the top down; each list is emptied only after
	/// its loop, so the indices stay valid while iterating.
	/// </summary>
	public static void ResetCardPile(List<CardPile> cardPiles)
	{
		for (int i = 0; i < cardPiles.Count; i++)
		{
			CardPile cardPile = cardPiles[i];
			for (int j = cardPile.ListCards.Count - 1; j >= 0; j--)
			{
				var card = cardPile.ListCards[j];
				card.gameObject.SetActive(false);
				card.Reset();
				MyPoolManager.Instance.Return(card.gameObject);
			}

			cardPile.ListCards.Clear();
		}
	}

	/// <summary>
	/// Stops each foundation's effects before pooling its cards, then empties its list.
	/// </summary>
	public static void ResetFoundationPile(List<FoundationPile> foundationPiles)
	{
		for (int i = 0; i < foundationPiles.Count; i++)
		{
			FoundationPile currFoundationPile = foundationPiles[i];
			currFoundationPile.StopAllEffect();
			for (int j = 0; j < currFoundationPile.ListCards.Count; j++)
			{
				var card = currFoundationPile.ListCards[j];
				card.Reset();
				card.gameObject.SetActive(false);
				MyPoolManager.Instance.Return(card.gameObject);
			}

			currFoundationPile.ListCards.Clear();
		}
	}

	/// <summary>
	/// Pools every card in the list; this method does not clear the list.
	/// </summary>
	public static void ResetCardsOutDeck(List<Card> cards)
	{
		for (int i = 0; i < cards.Count; i++)
		{
			var card = cards[i];
			card.gameObject.SetActive(false);
			card.Reset();
			MyPoolManager.Instance.Return(card.gameObject);
		}
	}

	/// <summary>
	/// Pools each direct child of mover that has a Card component and skips the other children.
	/// </summary>
	public static void ResetChildFromMovers(GameObject mover)
	{
		for (int i = 0; i < mover.transform.childCount; i++)
		{
			var card = mover.transform.GetChild(i).GetComponent<Card>();
			if (card != null)
			{
				card.Reset();
				card.gameObject.SetActive(false);
				MyPoolManager.Instance.Return(card.gameObject);
			}
		}
	}

	/// <summary>
	/// Resets and pools each card without deactivating it first, unlike the other reset helpers.
	/// </summary>
	public static void ResetCardAnimation(List<Card> cards)
	{
		for (int i = 0; i < cards.Count; i++)
		{
			cards[i].Reset();
			MyPoolManager.Instance.Return(cards[i].gameObject);
		}
	}

	#endregion
}

/// <summary>
/// Record of one move, written by the move methods and read by the undo methods; the two position
/// types decide which Undo method applies and how the pile indices are read.
/// </summary>
[Serializable]
public class UndoData
{
	public enum EPositionType
	{
		CardInDeck,
		CardOutDeck,
		FoundationPile,
		CardPile,
		RefreshCardDeck,
	}

	public List<int> ListCardOutDeck;

	/// <summary>
	/// World position the card returns to, set by FindMainCardUndoData for moves out of a column.
	/// </summary>
	public Vector3 OldPosition;
	public Vector3 CurrentPosition;

	public EPositionType OldPositionType;
	public EPositionType CurrentPositionType;

	/// <summary>
	/// Set by FindMainCardUndoData before an undo, not by the move methods.
	/// </summary>
	public Card MainCard;

	public int OldFoundationPile;
	public int CurrFoundationPile;

	public int OldPile;
	public int CurrPile;

	public int OldFoundationPileIndex;
	public int CurrentFoundationPileIndex;

	public int OldCardPileIndex;
	/// <summary>
	/// Index that the moved card, or the lowest card of a moved run, took in the destination
	/// column.
	/// </summary>
	public int CurrentCardPileIndex;

	public int CardOutDeckIndex;

	/// <summary>
	/// True when the move turned up a face-down card that undo must turn face down again.
	/// </summary>
	public bool IsTopCardBack;
	public bool IsMove3Card;

	/// <summary>
	/// Pile numbers start at -1 to mean none, while the in-pile indices start at 0.
	/// </summary>
	public UndoData()
	{
		IsTopCardBack = false;
		OldFoundationPile = -1;
		CurrFoundationPile = -1;
		OldPile = -1;
		CurrPile = -1;
	}
}

public class GameUtilities
{
	/// <summary>
	/// Formats seconds as minutes:seconds, with both parts padded to two digits. Fractions are
	/// dropped and minutes are not capped, so 125.7 gives 02:05 and 3725 gives 62:05.
	/// </summary>
	public static string ConvertTime(float time)
	{
		string minute = string.Empty;
		string second = string.Empty;

		int min = (int)time / 60;
		if (min < 10)
		{
			minute = "0" + min.ToString();
		}
		else
		{
			minute = min.ToString();
		}

		int sec = (int)time % 60;
		if (sec < 10)
		{
			second = "0" + sec.ToString();
		}
		else
		{
			second = sec.ToString();
		}

		return string.Format("{0}:{1}", minute, second);
	}
}
