/*
 * Fades a full-screen image by changing its alpha. Start always begins a fade out. When alpha
 * passes either end, the fade stops, a fade out disables the image, and sceneTarget is loaded if
 * it is set. Alpha is squared on output, so the visible change is uneven over time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// fadeDirection = 1 => fade in
// fadeDirection = -1 => fade out
public class Fading : MonoBehaviour
{
	public string sceneTarget;
	public int fadeDirection;

	private Image image;
	private float alpha = 1.0f;
	private float fadeSpeed = 3.0f;

	void Start()
	{
		image = GetComponent<Image>();
		BeginFade(-1);
	}

	void Update()
	{
		if (fadeDirection != 0)
		{
			// At fadeSpeed 3, a full fade takes about a third of a second.
			alpha += fadeDirection * fadeSpeed * Time.deltaTime;
			if (alpha > 1.0f || alpha < 0.0f)
			{
				alpha = Mathf.Clamp01(alpha);
				if (fadeDirection == -1)
				{
					image.enabled = false;
				}
				fadeDirection = 0;
				if (sceneTarget != string.Empty)
				{
					SceneManager.LoadScene(sceneTarget);
				}
			}
			image.color = new Color(image.color.r, image.color.g, image.color.b, alpha * alpha);
		}
	}

	public void BeginFade(int direction)
	{
		fadeDirection = direction;
		image.enabled = true;
	}
}
