/*
 * One side number of a card. Setting the value shows it as two digits in base symbolsCount; for
 * example, base 10 and value 37 show 3 and 7. Values above cardMaxIndex hide the object. The first
 * in-range assignment raises the card's freeSides, and later assignments, such as those from
 * rotation, do not raise it again.
 */
using UnityEngine;

public class CardNumber : MonoBehaviour
{
	public int Value
	{
		get
		{
			return this.value;
		}
		set
		{
			this.value = value;
			int symbolsCount = this.card.game.cardManager.symbolsCount;
			this.digitLeft.sprite = this.card.font[value / symbolsCount % symbolsCount];
			this.digitRight.sprite = this.card.font[value % symbolsCount];
			bool outOfRange = value > this.card.game.cardManager.cardMaxIndex;
			if (outOfRange)
			{
				bool activeSelf = base.gameObject.activeSelf;
				if (activeSelf)
				{
					base.gameObject.SetActive(false);
				}
			}
			else
			{
				bool inactive = !base.gameObject.activeSelf;
				if (inactive)
				{
					base.gameObject.SetActive(true);
				}
				bool firstAssignment = !this.initialized;
				if (firstAssignment)
				{
					this.card.freeSides++;
				}
			}
			this.initialized = true;
		}
	}

	private bool initialized;
	public SpriteRenderer digitLeft;
	public SpriteRenderer digitRight;
	public Card card;
	/// <summary>
	/// The card linked across this side, set by Card.CheckContact.
	/// </summary>
	public Card cardConnected;
	private int value;
}
