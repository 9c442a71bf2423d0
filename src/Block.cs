/*
 * Groups cards into one rigid piece, keeping them as a singly linked list from firstCard through
 * nextCardBlock to lastCard. It tracks a bounding box of card centres in world XY, kept inside the
 * level limits held by cardManager. Move and Rotate shift the cards and the box, then call
 * CheckContact. On a matching contact, CheckContact gives one block's cards a motion offset and
 * calls Combine, which appends the other block's cards, destroys that block's GameObject and
 * decrements the manager's block count. An optional background object is resized every frame to
 * cover the box.
 */
using System;
using UnityEngine;

public class Block : MonoBehaviour
{
	/// <summary>
	/// Depth shared by every card of the block; GoToTop sets it and writes it to each card.
	/// </summary>
	public float z;

	[HideInInspector]
	public CardManager cardManager;
	public Card firstCard, lastCard;

	/// <summary>
	/// Setting this to either value runs a contact check, so a block can merge at the moment it is
	/// picked up or released.
	/// </summary>
	public bool Dragged
	{
		get
		{
			return this.dragged;
		}
		set
		{
			this.dragged = value;
			this.CheckContact();
		}
	}

	private void Start()
	{
		this.BoundsRecalculate();
		// The background exists only when a prefab is assigned and drawBounds is on; Update and
		// OnDestroy rely on that field being set or unset accordingly.
		bool needBackground = this.blockBackgroundPrefab && this.drawBounds;
		if (needBackground)
		{
			this.blockBackground = UnityEngine.Object.Instantiate<GameObject>(this.blockBackgroundPrefab);
		}
	}

	private void Update()
	{
		bool hasBackground = this.blockBackground;
		if (hasBackground)
		{
			// The bounds hold card centres, so half a card is subtracted for the corner and a full
			// card is added to the span. Example: min (0,0), max (2,1), card (1,1) gives position
			// (-0.5,-0.5) and scale (3,2).
			this.blockBackground.transform.position = this.blockPosMin - this.cardManager.cardSizeHalf;
			this.blockBackground.transform.localScale = this.blockPosMax - this.blockPosMin + this.cardManager.cardSize;
		}
	}

	public void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.blockBackground);
	}

	public void GoToTop()
	{
		Card card = this.firstCard;
		// Pre-decrementing the manager's zMin gives each call a depth lower than any value handed
		// out before.
		this.z = --this.cardManager.zMin;
		int iterations = 0;
		while (card)
		{
			// The 1000-step cap stops a cyclic card list from hanging the frame; the same guard
			// recurs in the other list walks.
			bool tooManyIterations = ++iterations > 1000;
			if (tooManyIterations)
			{
				Debug.LogError("possible endless loop here");
				break;
			}
			card.SetZ(this.z);
			card = card.nextCardBlock;
		}
	}

	/// <summary>
	/// Returns only the clamp correction, so the caller can tell how much of its requested offset
	/// was cancelled at the level edges.
	/// </summary>
	public Vector3 Move(Vector3 offset)
	{
		Vector3 correction = Vector3.zero;
		this.blockPosMin += new Vector2(offset.x, offset.y);
		this.blockPosMax += new Vector2(offset.x, offset.y);
		// The box is moved first and then tested per axis; a right or top overflow overwrites a
		// left or bottom one. Example: levelMin.x 0 and a moved min.x of -0.3 give correction.x
		// 0.3.
		bool outOfLeft = this.blockPosMin.x < this.cardManager.levelPositionMin.x;
		if (outOfLeft)
		{
			correction.x = this.cardManager.levelPositionMin.x - this.blockPosMin.x;
		}
		bool outOfRight = this.blockPosMax.x > this.cardManager.levelPositionMax.x;
		if (outOfRight)
		{
			correction.x = this.cardManager.levelPositionMax.x - this.blockPosMax.x;
		}
		bool outOfBottom = this.blockPosMin.y < this.cardManager.levelPositionMin.y;
		if (outOfBottom)
		{
			correction.y = this.cardManager.levelPositionMin.y - this.blockPosMin.y;
		}
		bool outOfTop = this.blockPosMax.y > this.cardManager.levelPositionMax.y;
		if (outOfTop)
		{
			correction.y = this.cardManager.levelPositionMax.y - this.blockPosMax.y;
		}
		this.blockPosMin += new Vector2(correction.x, correction.y);
		this.blockPosMax += new Vector2(correction.x, correction.y);
		// Cards move by the clamped offset; cards still animating add it to their pending
		// motionVector instead (see Card.Move).
		this.MoveInternal(offset + correction);
		bool combineWhenDragging = GameSettings.combineWhenDragging;
		if (combineWhenDragging)
		{
			this.CheckContact();
		}
		return correction;
	}

	/// <summary>
	/// The pivot card turns in place, while every other card is rotated about the pivot's position.
	/// Each card also gets the level-clamp correction from BoundsRotate, so the whole block stays
	/// inside the level.
	/// </summary>
	public void Rotate(Card cardPivot)
	{
		Vector3 position = cardPivot.transform.position;
		// These signs map a relative (x,y) to (y,-x) for clockwise turns and to (-y,x) otherwise,
		// the same mapping that Card.Rotate and Card.RotateAround use.
		int multiplierX = GameSettings.clockwiseRotation ? 1 : -1;
		int multiplierY = GameSettings.clockwiseRotation ? -1 : 1;
		Vector3 boundsOffset = this.BoundsRotate(position, multiplierX, multiplierY);
		Card card = this.firstCard;
		while (card)
		{
			bool isPivot = card == cardPivot;
			if (isPivot)
			{
				card.Rotate();
				card.transform.position += boundsOffset;
				card.isGridCellNeedUpdate = true;
				card = card.nextCardBlock;
			}
			else
			{
				card.RotateAround(position, boundsOffset, multiplierX, multiplierY);
				card = card.nextCardBlock;
			}
		}
		this.CheckContact();
	}

	private void MoveInternal(Vector3 offset)
	{
		Card card = this.firstCard;
		int iterations = 0;
		while (card)
		{
			bool tooManyIterations = ++iterations > 1000;
			if (tooManyIterations)
			{
				Debug.LogError("possible endless loop here");
				break;
			}
			card.Move(offset);
			card = card.nextCardBlock;
		}
	}

	/// <summary>
	/// Returns true if any card of this block made a contact. With stopDragOnContact, this block's
	/// cards are sent toward the contacted card; otherwise the other block's cards are sent toward
	/// this one.
	/// </summary>
	private bool CheckContact()
	{
		bool result = false;
		Card card = this.firstCard;
		int iterations = 0;
		while (card)
		{
			bool tooManyIterations = ++iterations > 1000;
			if (tooManyIterations)
			{
				Debug.LogError("possible endless loop here");
				break;
			}
			Card otherCard;
			int contactX;
			int contactY;
			bool hasContact = card.CheckContact(false, out otherCard, out contactX, out contactY);
			if (hasContact)
			{
				bool stopDragOnContact = GameSettings.stopDragOnContact;
				Vector3 shift;
				if (stopDragOnContact)
				{
					// Places this card one card-size away from the other card, against the contact
					// direction. Example: contactX 1 (other card to the right), card width 1,
					// other at x 5: target x 4.
					Vector3 target = otherCard.transform.position + new Vector3(-contactX * this.cardManager.cardSize.x, -contactY * this.cardManager.cardSize.y, 0f);
					shift = target - card.transform.position;
					// card.block is this block here, because the walk starts from this.firstCard.
					Card movingCard = card.block.firstCard;
					int movingIterations = 0;
					while (movingCard)
					{
						bool tooManyMovingIterations = ++movingIterations > 1000;
						if (tooManyMovingIterations)
						{
							Debug.LogError("possible endless loop here");
							break;
						}
						movingCard.motionVector += shift;
						movingCard.motion = true;
						movingCard = movingCard.nextCardBlock;
					}
				}
				else
				{
					Vector3 otherTarget = card.transform.position + new Vector3(contactX * this.cardManager.cardSize.x, contactY * this.cardManager.cardSize.y, 0f);
					shift = otherTarget - otherCard.transform.position;
					Card otherMovingCard = otherCard.block.firstCard;
					int otherIterations = 0;
					while (otherMovingCard)
					{
						bool tooManyOtherIterations = ++otherIterations > 1000;
						if (tooManyOtherIterations)
						{
							Debug.LogError("possible endless loop here");
							break;
						}
						otherMovingCard.motionVector += shift;
						otherMovingCard.motion = true;
						otherMovingCard = otherMovingCard.nextCardBlock;
					}
				}
				// The shift belongs to whichever block moves, and Combine reads the same setting
				// to decide which bounds the shift is added to.
				this.Combine(otherCard.block, shift);
				result = true;
			}
			// After Combine, lastCard links into the absorbed cards, so this walk goes on to test
			// them for further contacts as well.
			card = card.nextCardBlock;
		}
		return result;
	}

	/// <summary>
	/// Reassigns every card of the other block to this block, appends its list after lastCard and
	/// unions the bounds. The blockOffset is added to the bounds of the block whose cards were
	/// shifted.
	/// </summary>
	private void Combine(Block block, Vector2 blockOffset)
	{
		Card card = block.firstCard;
		int iterations = 0;
		while (card)
		{
			bool tooManyIterations = ++iterations > 1000;
			if (tooManyIterations)
			{
				Debug.LogError("possible endless loop here");
				break;
			}
			card.block = this;
			card = card.nextCardBlock;
		}
		this.lastCard.nextCardBlock = block.firstCard;
		this.lastCard = block.lastCard;
		// Unity defers Destroy until the end of the frame, so block's bounds are still readable
		// below.
		UnityEngine.Object.Destroy(block.gameObject);
		this.cardManager.BlocksCount--;
		bool stopDragOnContact = GameSettings.stopDragOnContact;
		if (stopDragOnContact)
		{
			this.blockPosMin = this.Min(this.blockPosMin + blockOffset, block.blockPosMin);
			this.blockPosMax = this.Max(this.blockPosMax + blockOffset, block.blockPosMax);
		}
		else
		{
			this.blockPosMin = this.Min(this.blockPosMin, block.blockPosMin + blockOffset);
			this.blockPosMax = this.Max(this.blockPosMax, block.blockPosMax + blockOffset);
		}
	}

	/// <summary>
	/// Uses position plus motionVector, meaning each card's destination, so cards still animating
	/// are measured where they will stop.
	/// </summary>
	private void BoundsRecalculate()
	{
		Card card = this.firstCard;
		bool hasCard = card;
		if (hasCard)
		{
			this.blockPosMin = card.transform.position + card.motionVector;
			this.blockPosMax = card.transform.position + card.motionVector;
		}
		int iterations = 0;
		while (card)
		{
			bool tooManyIterations = ++iterations > 1000;
			if (tooManyIterations)
			{
				Debug.LogError("possible endless loop here");
				break;
			}
			this.blockPosMin = this.Min(this.blockPosMin, card.transform.position + card.motionVector);
			this.blockPosMax = this.Max(this.blockPosMax, card.transform.position + card.motionVector);
			card = card.nextCardBlock;
		}
	}

	/// <summary>
	/// Rotates the two stored corners about the pivot, then re-sorts them with Min/Max because
	/// rotation swaps which corner is lowest. Example: pivot (0,0), min (0,0), max (2,1), clockwise
	/// gives (0,0) and (1,-2), so new min (0,-2), max (1,0). Unlike Move, the clamp here sums both
	/// sides of an axis.
	/// </summary>
	private Vector3 BoundsRotate(Vector3 pivot, int rotationMultiplierX, int rotationMultiplierY)
	{
		Vector3 correction = Vector3.zero;
		Vector2 pivot2D = new Vector2(pivot.x, pivot.y);
		Vector2 relative = this.blockPosMin - pivot2D;
		Vector2 rotated = new Vector2(rotationMultiplierX * relative.y, rotationMultiplierY * relative.x);
		Vector2 cornerA = pivot2D + rotated;
		relative = this.blockPosMax - pivot2D;
		rotated = new Vector2(rotationMultiplierX * relative.y, rotationMultiplierY * relative.x);
		Vector2 cornerB = pivot2D + rotated;
		this.blockPosMin = this.Min(cornerA, cornerB);
		this.blockPosMax = this.Max(cornerA, cornerB);
		bool outOfLeft = this.blockPosMin.x < this.cardManager.levelPositionMin.x;
		if (outOfLeft)
		{
			correction.x += this.cardManager.levelPositionMin.x - this.blockPosMin.x;
		}
		bool outOfRight = this.blockPosMax.x > this.cardManager.levelPositionMax.x;
		if (outOfRight)
		{
			correction.x += this.cardManager.levelPositionMax.x - this.blockPosMax.x;
		}
		bool outOfBottom = this.blockPosMin.y < this.cardManager.levelPositionMin.y;
		if (outOfBottom)
		{
			correction.y += this.cardManager.levelPositionMin.y - this.blockPosMin.y;
		}
		bool outOfTop = this.blockPosMax.y > this.cardManager.levelPositionMax.y;
		if (outOfTop)
		{
			correction.y += this.cardManager.levelPositionMax.y - this.blockPosMax.y;
		}
		this.blockPosMin += new Vector2(correction.x, correction.y);
		this.blockPosMax += new Vector2(correction.x, correction.y);
		return correction;
	}

	/// <summary>
	/// Component-wise minimum; Max below is the matching maximum.
	/// </summary>
	private Vector2 Min(Vector2 a, Vector2 b)
	{
		return new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
	}

	private Vector2 Max(Vector2 a, Vector2 b)
	{
		return new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
	}

	private bool dragged;
	public bool drawBounds;
	public GameObject blockBackgroundPrefab;
	private GameObject blockBackground;
	/// <summary>
	/// Minimum and maximum card centres of the block, kept in world XY.
	/// </summary>
	private Vector2 blockPosMin = Vector2.zero, blockPosMax = Vector2.zero;
}
