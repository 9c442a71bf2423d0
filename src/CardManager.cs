using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The puzzle's shared state: its cards, their numbering, the level's bounds and the contact grid,
/// a list of cards per cell kept from gridFirst to gridLast.
/// </summary>
public class CardManager : MonoBehaviour
{
	/// <summary>
	/// Sizes the numbering, the level and the grid for countX by countY cards, each its own block.
	/// </summary>
	public void Init(int countX, int countY, int symbols)
	{
		this.cardsCountX = countX;
		this.cardsCountY = countY;
		this.symbolsCount = symbols;
		// Interior sides take 1..cardMaxIndex; outer sides count on from there.
		this.cardMaxIndex = countY * (countX - 1) + countX * (countY - 1);
		this.cardMaxIndexCurrent = this.cardMaxIndex + 1;
		this.cardSizeHalf = this.cardSize * 0.5f;
		this.cardActiveArea = this.cardSize * 0.25f;
		// The level holds 2·countX by 2·countY card places; its bounds are their centres.
		this.levelPositionMax = new Vector2((2 * countX - 1) * this.cardSize.x, (2 * countY - 1) * this.cardSize.y);
		this.gridFirst = new Card[2 * countX, 2 * countY];
		this.gridLast = new Card[2 * countX, 2 * countY];
		this.BlocksCount = countX * countY;
	}

	public int GetCellX(float x)
	{
		return Mathf.FloorToInt(x / this.cardSize.x + 0.5f);
	}

	public int GetCellY(float y)
	{
		return Mathf.FloorToInt(y / this.cardSize.y + 0.5f);
	}

	public bool IsCellInsideGrid(int x, int y)
	{
		return x >= 0 && y >= 0 && x < this.gridFirst.GetLength(0) && y < this.gridFirst.GetLength(1);
	}

	public int BlocksCount { get; set; }

	public Vector2 cardSize = new Vector2(1f, 1f);
	[HideInInspector]
	public List<Card> cards = new List<Card>();
	[HideInInspector]
	public int cardsCountX, cardsCountY, symbolsCount, cardMaxIndex, cardMaxIndexCurrent;
	[HideInInspector]
	public Vector2 cardSizeHalf, cardActiveArea, levelPositionMin, levelPositionMax;
	[HideInInspector]
	public float zMin;
	public Card[,] gridFirst, gridLast;
}
