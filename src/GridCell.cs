/*
 * A component holding two Card references, previous and next.
 */
using UnityEngine;

public class GridCell : MonoBehaviour
{
	public Card previous;
	public Card next;
}
