using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the puzzle that GameSettings describe, then turns the pointer into dragging and rotating
/// blocks until one block is left.
/// </summary>
public class Game : MonoBehaviour
{
	/// <summary>
	/// Cuts the picture into countX by countY cards, each on its own place two card sizes apart,
	/// and lays the hint behind them.
	/// </summary>
	private void Start()
	{
		Material picture = this.images[GameSettings.imageNumber];
		int countX = GameSettings.difficulty;
		int countY = countX;
		bool keepAspect = !GameSettings.forceNxN;
		if (keepAspect)
		{
			countY = Mathf.Max(1, Mathf.RoundToInt((float)countX * picture.mainTexture.height / picture.mainTexture.width));
		}
		this.cardManager.Init(countX, countY, this.font.Length);
		Vector2 cardSize = this.cardManager.cardSize;
		List<Vector3> places = new List<Vector3>();
		for (int j = 0; j < countY; j++)
		{
			for (int i = 0; i < countX; i++)
			{
				places.Add(new Vector3(2 * i * cardSize.x, 2 * j * cardSize.y, 0f));
			}
		}
		bool shuffle = GameSettings.shuffle;
		if (shuffle)
		{
			for (int k = places.Count - 1; k > 0; k--)
			{
				int other = Random.Range(0, k + 1);
				Vector3 place = places[k];
				places[k] = places[other];
				places[other] = place;
			}
		}
		for (int j = 0; j < countY; j++)
		{
			for (int i = 0; i < countX; i++)
			{
				Card card = UnityEngine.Object.Instantiate<GameObject>(this.cardPrefab).GetComponent<Card>();
				card.transform.position = places[j * countX + i];
				bool randomPlacement = GameSettings.randomPlacement;
				if (randomPlacement)
				{
					card.transform.position = new Vector3(Random.Range(this.cardManager.levelPositionMin.x, this.cardManager.levelPositionMax.x), Random.Range(this.cardManager.levelPositionMin.y, this.cardManager.levelPositionMax.y), 0f);
				}
				card.Init(this, i, j);
				card.cardMesh.Init(picture, (float)i / countX, (float)j / countY, (float)(i + 1) / countX, (float)(j + 1) / countY);
				card.cardMesh.gameObject.SetActive(GameSettings.showCardTexture);
				foreach (CardNumber number in new CardNumber[] { card.left, card.right, card.top, card.bottom })
				{
					number.digitLeft.enabled = GameSettings.showCardNumbers;
					number.digitRight.enabled = GameSettings.showCardNumbers;
				}
				bool randomRotation = GameSettings.randomRotation;
				if (randomRotation)
				{
					for (int turns = Random.Range(0, 4); turns > 0; turns--)
					{
						card.Rotate();
					}
				}
			}
		}
		bool showHint = GameSettings.showHintInGame;
		this.hint.gameObject.SetActive(showHint);
		if (showHint)
		{
			// The hint takes its transparency on a copy, so the cards' material stays opaque.
			Material hintMaterial = new Material(picture);
			hintMaterial.color = new Color(picture.color.r, picture.color.g, picture.color.b, GameSettings.hintTransparency);
			this.hint.Init(hintMaterial, 0f, 0f, 1f, 1f);
			Vector2 centre = (this.cardManager.levelPositionMin + this.cardManager.levelPositionMax) * 0.5f;
			this.hint.transform.position = new Vector3(centre.x, centre.y, 1f);
			this.hint.transform.localScale = new Vector3(countX * cardSize.x, countY * cardSize.y, 1f);
		}
	}

	/// <summary>
	/// Left button drags the block under the pointer, right button rotates it about the card.
	/// </summary>
	private void Update()
	{
		Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pointer.z = 0f;
		bool pressed = Input.GetMouseButtonDown(0);
		if (pressed)
		{
			Card card = this.CardAt(pointer);
			bool onCard = card;
			if (onCard)
			{
				this.draggedBlock = card.block;
				this.draggedBlock.GoToTop();
				this.draggedBlock.Dragged = true;
				this.grabPoint = pointer;
			}
		}
		bool dragging = this.draggedBlock && Input.GetMouseButton(0);
		if (dragging)
		{
			// Where the block was clamped, the grab point stays on the same spot of the block.
			Vector3 correction = this.draggedBlock.Move(pointer - this.grabPoint);
			this.grabPoint = pointer + correction;
		}
		bool released = this.draggedBlock && Input.GetMouseButtonUp(0);
		if (released)
		{
			this.draggedBlock.Dragged = false;
			this.draggedBlock = null;
		}
		bool rotatePressed = Input.GetMouseButtonDown(1);
		if (rotatePressed)
		{
			Card card = this.CardAt(pointer);
			bool onCard = card;
			if (onCard)
			{
				card.block.Rotate(card);
			}
		}
		bool oneBlockLeft = this.cardManager.BlocksCount == 1;
		if (oneBlockLeft)
		{
			this.gameOverMessage.Show();
		}
	}

	/// <summary>
	/// The topmost card, lowest z, whose square holds the point; null when there is none.
	/// </summary>
	private Card CardAt(Vector3 point)
	{
		Card topCard = null;
		foreach (Card card in this.cardManager.cards)
		{
			Vector3 offset = card.transform.position - point;
			bool under = Mathf.Abs(offset.x) <= this.cardManager.cardSizeHalf.x && Mathf.Abs(offset.y) <= this.cardManager.cardSizeHalf.y;
			bool higher = under && (!topCard || card.transform.position.z < topCard.transform.position.z);
			if (higher)
			{
				topCard = card;
			}
		}
		return topCard;
	}

	public CardManager cardManager;
	public Sprite[] font;
	public GameObject cardPrefab;
	public Material[] images;
	public HintMesh hint;
	public GameOverMessage gameOverMessage;
	private Block draggedBlock;
	private Vector3 grabPoint;
}
