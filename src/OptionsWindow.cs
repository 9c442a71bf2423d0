/*
 * Toggles an options panel. Show and Hide switch raycast blocking at once, so a fading-out panel
 * stops taking clicks immediately. Update moves the alpha toward the target at 8 per second, about
 * an eighth of a second per fade. Start must run before Show or Hide, since it fetches the
 * CanvasGroup.
 */
using UnityEngine;

public class OptionsWindow : MonoBehaviour
{
	public bool IsShowed {get; private set;}

	private CanvasGroup canvasGroup;

	void Start () 
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void Update () 
	{
		if (IsShowed)
		{
			canvasGroup.alpha = Mathf.Min(1.0f, canvasGroup.alpha + Time.deltaTime * 8.0f);
		}
		else
		{
			canvasGroup.alpha = Mathf.Max(0.0f, canvasGroup.alpha - Time.deltaTime * 8.0f);
		}
	}

	public void Switch()
	{
		if (!IsShowed)
		{
			Show();
		}
		else
		{
			Hide();
		}
	}

	public void Show()
	{
		IsShowed = true;
		canvasGroup.blocksRaycasts = true;
	}

	public void Hide()
	{
		IsShowed = false;
		canvasGroup.blocksRaycasts = false;
	}
}
