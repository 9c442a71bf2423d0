// Stand-in for the Unity engine, not Unity itself: vectors, Mathf, Random and Color as far as this
// project calls them.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get
			{
				return new Vector2(0f, 0f);
			}
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator *(Vector2 a, float d)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get
			{
				return new Vector3(0f, 0f, 0f);
			}
		}

		public float magnitude
		{
			get
			{
				return (float)System.Math.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z);
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		/// <summary>
		/// Approximate, as in Unity: vectors closer than 1e-5 are equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude < 1e-5f;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf
	{
		public static float Min(float a, float b)
		{
			return System.Math.Min(a, b);
		}

		public static float Max(float a, float b)
		{
			return System.Math.Max(a, b);
		}

		public static int Max(int a, int b)
		{
			return System.Math.Max(a, b);
		}

		public static float Abs(float f)
		{
			return System.Math.Abs(f);
		}

		public static float Clamp01(float value)
		{
			return System.Math.Clamp(value, 0f, 1f);
		}

		public static int FloorToInt(float f)
		{
			return (int)System.Math.Floor(f);
		}

		public static int RoundToInt(float f)
		{
			return (int)System.Math.Round(f);
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static void InitState(int seed)
		{
			Random.random = new System.Random(seed);
		}

		/// <summary>
		/// From min up to, but not including, max.
		/// </summary>
		public static int Range(int min, int max)
		{
			return Random.random.Next(min, max);
		}

		/// <summary>
		/// Excludes max here, because NextDouble is below 1. Unity's float Range includes max. With
		/// the same seed, this stub's sequence also differs from Unity's.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)Random.random.NextDouble() * (max - min);
		}
	}
}
