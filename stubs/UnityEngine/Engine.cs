// Stand-in for the Unity engine, not Unity itself: rendering components that hold their data and
// draw nothing, the camera's mapping, input that the host sets before each frame, time and logging.
using System;

namespace UnityEngine
{
	public class HideInInspectorAttribute : Attribute
	{
	}

	public class Sprite : Object
	{
	}

	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		public Texture2D mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			this.color = source.color;
			this.mainTexture = source.mainTexture;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshRenderer : Component
	{
		public Material material, sharedMaterial;
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
	}

	public class CanvasGroup : Behaviour
	{
		private float alphaValue = 1f;
		public bool blocksRaycasts = true;

		public float alpha
		{
			get
			{
				return this.alphaValue;
			}
			set
			{
				this.alphaValue = Mathf.Clamp01(value);
			}
		}
	}

	/// <summary>
	/// An orthographic camera looking along +z, mapping pixels of the screen to world units.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (GameObject obj in Player.objects)
				{
					Camera camera = obj.GetComponent<Camera>();
					bool found = camera && camera.enabled;
					if (found)
					{
						return camera;
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = 2f * this.orthographicSize / Screen.height;
			Vector3 centre = base.transform.position;
			return new Vector3(centre.x + (position.x - Screen.width / 2f) * unitsPerPixel, centre.y + (position.y - Screen.height / 2f) * unitsPerPixel, centre.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float pixelsPerUnit = Screen.height / (2f * this.orthographicSize);
			Vector3 centre = base.transform.position;
			return new Vector3(Screen.width / 2f + (position.x - centre.x) * pixelsPerUnit, Screen.height / 2f + (position.y - centre.y) * pixelsPerUnit, position.z - centre.z);
		}
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	/// <summary>
	/// The host sets mousePosition and buttonsHeld before each frame; presses and releases are the
	/// changes since the frame before.
	/// </summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static readonly bool[] buttonsHeld = new bool[2];
		internal static readonly bool[] buttonsBefore = new bool[2];

		public static bool GetMouseButton(int button)
		{
			return Input.buttonsHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return Input.buttonsHeld[button] && !Input.buttonsBefore[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !Input.buttonsHeld[button] && Input.buttonsBefore[button];
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Debug
	{
		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
	}
}
