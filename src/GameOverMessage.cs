/*
 * Activates the message, and each frame raises its CanvasGroup alpha by the frame time, so it
 * fades in over about one second.
 */
using UnityEngine;

public class GameOverMessage : MonoBehaviour
{
	public void Show()
	{
		base.gameObject.SetActive(true);
	}

	private void Update()
	{
		base.GetComponent<CanvasGroup>().alpha += Time.deltaTime;
	}
}
