/*
 * A square tile with four numbered sides; equal numbers on facing sides of nearby cards link them.
 * Init registers the card, numbers its sides and wraps it in its own single-card Block. Each card
 * also sits in a per-cell doubly linked list in the manager's gridFirst/gridLast arrays, relinked
 * whenever the card changes cell. Update animates the pending motionVector and, on arrival, links
 * sides within the card's own block. freeSides counts the in-range sides that are still unlinked.
 */
using System;
using UnityEngine;

public class Card : MonoBehaviour
{
	/// <summary>
	/// Fields are set before SetNumber because the CardNumber setter reads card.font and
	/// card.game.cardManager; GridCellInit runs last because it needs the final position.
	/// </summary>
	public void Init(Game _game, int i, int j)
	{
		this.game = _game;
		this.cardManager = this.game.cardManager;
		this.cardManager.cards.Add(this);
		this.font = this.game.font;
		this.SetNumber(i, j);
		this.block = UnityEngine.Object.Instantiate<GameObject>(this.blockPrefab).GetComponent<Block>();
		this.block.cardManager = this.cardManager;
		this.block.firstCard = this;
		this.block.lastCard = this;
		this.block.GoToTop();
		this.GridCellInit();
	}

	/// <summary>
	/// Inner edges get one shared index, so neighbours in the solved grid hold equal values.
	/// Example: cardsCountX 3, cardsCountY 2. Card (0,0) has right = 1 and card (1,0) has left = 1.
	/// Card (0,0) has top = 4+0+1+0 = 5 and card (0,1) has bottom = 5. Outer edges take fresh
	/// values from the manager's counter.
	/// </summary>
	private void SetNumber(int i, int j)
	{
		bool notFirstColumn = i != 0;
		if (notFirstColumn)
		{
			this.left.Value = j * (this.cardManager.cardsCountX - 1) + i;
		}
		else
		{
			this.left.Value = this.cardManager.cardMaxIndexCurrent++;
		}
		bool notLastColumn = i != this.cardManager.cardsCountX - 1;
		if (notLastColumn)
		{
			this.right.Value = j * (this.cardManager.cardsCountX - 1) + i + 1;
		}
		else
		{
			this.right.Value = this.cardManager.cardMaxIndexCurrent++;
		}
		bool notLastRow = j != this.cardManager.cardsCountY - 1;
		if (notLastRow)
		{
			this.top.Value = this.cardManager.cardsCountY * (this.cardManager.cardsCountX - 1) + i + 1 + this.cardManager.cardsCountX * j;
		}
		else
		{
			this.top.Value = this.cardManager.cardMaxIndexCurrent++;
		}
		bool notFirstRow = j != 0;
		if (notFirstRow)
		{
			this.bottom.Value = this.cardManager.cardsCountY * (this.cardManager.cardsCountX - 1) + i + 1 + this.cardManager.cardsCountX * (j - 1);
		}
		else
		{
			this.bottom.Value = this.cardManager.cardMaxIndexCurrent++;
		}
	}

	public void SetZ(float z)
	{
		Vector3 position = base.transform.position;
		position.z = z;
		base.transform.position = position;
	}

	private void Update()
	{
		bool showFreeSides = this.freeSidesSprite.enabled;
		if (showFreeSides)
		{
			// The free-sides sprite shows freeSides as a font glyph index.
			this.freeSidesSprite.sprite = this.game.font[this.freeSides];
		}
		bool isMoving = this.motionVector != Vector3.zero;
		if (isMoving)
		{
			// Covers a fraction of the remaining vector each frame. At 60 fps the step is about
			// 0.33. A frame of 0.05 s or longer makes the step 1 and snaps the card to its target.
			float step = Mathf.Min(1f, Time.deltaTime * 20f);
			bool finished = this.motionVector.magnitude < 0.05f || step == 1f;
			if (finished)
			{
				base.transform.position += this.motionVector;
				this.motion = false;
				this.motionVector = Vector3.zero;
				bool hasFreeSides = this.freeSides != 0;
				if (hasFreeSides)
				{
					Card otherCard;
					int contactX;
					int contactY;
					this.CheckContact(true, out otherCard, out contactX, out contactY);
				}
			}
			else
			{
				base.transform.position += this.motionVector * step;
				this.motionVector *= 1f - step;
			}
			this.isGridCellNeedUpdate = true;
		}
		bool needGridUpdate = this.isGridCellNeedUpdate;
		if (needGridUpdate)
		{
			this.GridCellUpdate();
		}
	}

	/// <summary>
	/// A card already animating folds the offset into its pending motion so the easing absorbs it;
	/// otherwise it jumps at once.
	/// </summary>
	public void Move(Vector3 offset)
	{
		bool notMoving = !this.motion;
		if (notMoving)
		{
			base.transform.position += offset;
			this.isGridCellNeedUpdate = true;
		}
		else
		{
			this.motionVector += offset;
		}
	}

	/// <summary>
	/// Scans the 3×3 grid cells around the card. checkMyBlock false tests only other blocks and
	/// returns at the first link; true tests only the own block and links every match found. Sides
	/// are tried right, left, bottom, then top, so one pair links at most one side per visit.
	/// Moving cards and cards with no free sides are skipped.
	/// </summary>
	public bool CheckContact(bool checkMyBlock, out Card cardOtherContact, out int contactX, out int contactY)
	{
		cardOtherContact = null;
		contactX = 0;
		contactY = 0;
		bool skip = this.motion || this.freeSides == 0;
		bool result;
		if (skip)
		{
			result = false;
		}
		else
		{
			float x = base.transform.position.x;
			float y = base.transform.position.y;
			float minX = x - this.cardManager.cardSizeHalf.x;
			float minY = y - this.cardManager.cardSizeHalf.y;
			float maxX = x + this.cardManager.cardSizeHalf.x;
			float maxY = y + this.cardManager.cardSizeHalf.y;
			int cellX = this.cardManager.GetCellX(x);
			int cellY = this.cardManager.GetCellY(y);
			for (int i = -1; i <= 1; i++)
			{
				for (int j = -1; j <= 1; j++)
				{
					int neighbourX = cellX + i;
					int neighbourY = cellY + j;
					bool outsideGrid = !this.cardManager.IsCellInsideGrid(neighbourX, neighbourY);
					if (!outsideGrid)
					{
						for (Card other = this.cardManager.gridFirst[neighbourX, neighbourY]; other; other = other.nextCardGrid)
						{
							bool ignore = (other.block == this.block && !checkMyBlock) || (other.block != this.block && checkMyBlock) || other.freeSides == 0;
							if (!ignore)
							{
								float otherX = other.transform.position.x;
								float otherY = other.transform.position.y;
								float otherMinX = otherX - this.cardManager.cardSizeHalf.x;
								float otherMinY = otherY - this.cardManager.cardSizeHalf.y;
								float otherMaxX = otherX + this.cardManager.cardSizeHalf.x;
								float otherMaxY = otherY + this.cardManager.cardSizeHalf.y;
								// On each axis, the other card's span must contain this card's
								// centre, so only cards roughly in the same row or column match.
								bool overlapX = otherMaxX >= x && otherMinX <= x;
								bool overlapY = otherMaxY >= y && otherMinY <= y;
								int directionX = 0;
								int directionY = 0;
								// The facing edges must be closer than cardActiveArea. Example:
								// width 1, this card at x 0 (maxX 0.5), other card at x 1.02 (minX
								// 0.52) gives a gap of 0.02.
								bool rightContact = !this.right.cardConnected && overlapY && other.left.Value == this.right.Value && Mathf.Abs(otherMinX - maxX) < this.cardManager.cardActiveArea.x;
								if (rightContact)
								{
									directionX = 1;
									this.right.cardConnected = other;
									other.left.cardConnected = this;
								}
								else
								{
									bool leftContact = !this.left.cardConnected && overlapY && other.right.Value == this.left.Value && Mathf.Abs(otherMaxX - minX) < this.cardManager.cardActiveArea.x;
									if (leftContact)
									{
										directionX = -1;
										this.left.cardConnected = other;
										other.right.cardConnected = this;
									}
									else
									{
										bool bottomContact = !this.bottom.cardConnected && overlapX && other.top.Value == this.bottom.Value && Mathf.Abs(otherMaxY - minY) < this.cardManager.cardActiveArea.y;
										if (bottomContact)
										{
											directionY = -1;
											this.bottom.cardConnected = other;
											other.top.cardConnected = this;
										}
										else
										{
											bool topFree = !this.top.cardConnected;
											if (topFree)
											{
												bool topContact = overlapX && other.bottom.Value == this.top.Value && Mathf.Abs(otherMinY - maxY) < this.cardManager.cardActiveArea.y;
												if (topContact)
												{
													directionY = 1;
													this.top.cardConnected = other;
													other.bottom.cardConnected = this;
												}
											}
										}
									}
								}
								bool connected = directionX != 0 || directionY != 0;
								if (connected)
								{
									// Both cards lose a free side, so a fully linked card is
									// skipped by later checks on either side.
									other.freeSides--;
									this.freeSides--;
									contactX = directionX;
									contactY = directionY;
									cardOtherContact = other;
									bool returnFirst = !checkMyBlock;
									if (returnFirst)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			bool anyContact = contactX != 0 || contactY != 0;
			result = anyContact;
		}
		return result;
	}

	private void GridCellInit()
	{
		this.gridCellPosX = this.cardManager.GetCellX(base.transform.position.x);
		this.gridCellPosY = this.cardManager.GetCellY(base.transform.position.y);
		this.GridCellWrite();
	}

	/// <summary>
	/// Unlinks from the old cell only if the card was written there, patching the head, tail and
	/// both neighbours, then appends the card to the new cell.
	/// </summary>
	private void GridCellUpdate()
	{
		int cellX = this.cardManager.GetCellX(base.transform.position.x);
		int cellY = this.cardManager.GetCellY(base.transform.position.y);
		bool cellChanged = this.gridCellPosX != cellX || this.gridCellPosY != cellY;
		if (cellChanged)
		{
			bool wasInitialized = this.gridCellInitialized;
			if (wasInitialized)
			{
				bool isFirst = this.cardManager.gridFirst[this.gridCellPosX, this.gridCellPosY] == this;
				if (isFirst)
				{
					this.cardManager.gridFirst[this.gridCellPosX, this.gridCellPosY] = this.nextCardGrid;
				}
				bool isLast = this.cardManager.gridLast[this.gridCellPosX, this.gridCellPosY] == this;
				if (isLast)
				{
					this.cardManager.gridLast[this.gridCellPosX, this.gridCellPosY] = this.prevCardGrid;
				}
				bool hasPrev = this.prevCardGrid;
				if (hasPrev)
				{
					this.prevCardGrid.nextCardGrid = this.nextCardGrid;
				}
				bool hasNext = this.nextCardGrid;
				if (hasNext)
				{
					this.nextCardGrid.prevCardGrid = this.prevCardGrid;
				}
			}
			this.gridCellPosX = cellX;
			this.gridCellPosY = cellY;
			this.GridCellWrite();
		}
		this.isGridCellNeedUpdate = false;
	}

	private void GridCellWrite()
	{
		// A card outside the grid stays unlisted with this flag false, so the next move does not
		// try to unlink it from a cell.
		this.gridCellInitialized = false;
		bool outsideGrid = !this.cardManager.IsCellInsideGrid(this.gridCellPosX, this.gridCellPosY);
		if (!outsideGrid)
		{
			Card firstInCell = this.cardManager.gridFirst[this.gridCellPosX, this.gridCellPosY];
			bool cellEmpty = !firstInCell;
			if (cellEmpty)
			{
				this.cardManager.gridFirst[this.gridCellPosX, this.gridCellPosY] = this;
				this.cardManager.gridLast[this.gridCellPosX, this.gridCellPosY] = this;
				this.prevCardGrid = null;
			}
			else
			{
				// Appends at the tail of the cell's list, so gridLast always names the newest
				// entry.
				this.prevCardGrid = this.cardManager.gridLast[this.gridCellPosX, this.gridCellPosY];
				this.prevCardGrid.nextCardGrid = this;
				this.cardManager.gridLast[this.gridCellPosX, this.gridCellPosY] = this;
			}
			this.nextCardGrid = null;
			this.gridCellInitialized = true;
		}
	}

	/// <summary>
	/// Turns the pending motion with the same mapping as Block.Rotate, spins the mesh 90°, and
	/// cycles the side values and links. Example, clockwise: the old top value and partner move to
	/// the right side.
	/// </summary>
	public void Rotate()
	{
		int multiplierX = GameSettings.clockwiseRotation ? 1 : -1;
		int multiplierY = GameSettings.clockwiseRotation ? -1 : 1;
		this.motionVector = new Vector3(multiplierX * this.motionVector.y, multiplierY * this.motionVector.x, this.motionVector.z);
		bool clockwiseRotation = GameSettings.clockwiseRotation;
		if (clockwiseRotation)
		{
			this.cardMesh.transform.Rotate(new Vector3(0f, 0f, -90f));
			Card cardConnected = this.left.cardConnected;
			this.left.cardConnected = this.bottom.cardConnected;
			this.bottom.cardConnected = this.right.cardConnected;
			this.right.cardConnected = this.top.cardConnected;
			this.top.cardConnected = cardConnected;
			int value = this.left.Value;
			this.left.Value = this.bottom.Value;
			this.bottom.Value = this.right.Value;
			this.right.Value = this.top.Value;
			this.top.Value = value;
		}
		else
		{
			this.cardMesh.transform.Rotate(new Vector3(0f, 0f, 90f));
			Card cardConnected = this.left.cardConnected;
			this.left.cardConnected = this.top.cardConnected;
			this.top.cardConnected = this.right.cardConnected;
			this.right.cardConnected = this.bottom.cardConnected;
			this.bottom.cardConnected = cardConnected;
			int value = this.left.Value;
			this.left.Value = this.top.Value;
			this.top.Value = this.right.Value;
			this.right.Value = this.bottom.Value;
			this.bottom.Value = value;
		}
	}

	/// <summary>
	/// Keeps relative.z, so depth is unchanged. Example: pivot (0,0), card (1,0), clockwise:
	/// rotated (0,-1), so the card moves by (-1,-1) plus offset.
	/// </summary>
	public void RotateAround(Vector3 pivot, Vector3 offset, int rotationMultiplierX, int rotationMultiplierY)
	{
		Vector3 relative = base.transform.position - pivot;
		Vector3 rotated = new Vector3(rotationMultiplierX * relative.y, rotationMultiplierY * relative.x, relative.z);
		base.transform.position += rotated - relative + offset;
		this.isGridCellNeedUpdate = true;
		this.Rotate();
	}

	public GameObject blockPrefab;
	public CardMesh cardMesh;
	[HideInInspector]
	public Sprite[] font;
	public CardNumber left, right, top, bottom;
	public SpriteRenderer cardShadow, cardShape, freeSidesSprite;
	[HideInInspector]
	public Vector3 motionVector;
	[HideInInspector]
	public bool motion;
	public Block block;
	/// <summary>
	/// Next card in the same Block's list; null ends the list.
	/// </summary>
	public Card nextCardBlock;
	[NonSerialized]
	public int freeSides;
	/// <summary>
	/// Neighbours in the card list of the current grid cell.
	/// </summary>
	public Card prevCardGrid, nextCardGrid;
	public bool isGridCellNeedUpdate;
	private int gridCellPosX, gridCellPosY;
	private bool gridCellInitialized;
	private CardManager cardManager;
	[HideInInspector]
	public Game game;
}
