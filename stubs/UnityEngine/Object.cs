// Stand-in for the Unity engine, not Unity itself: only the members that this project calls.
// Objects, components, Instantiate, deferred Destroy and the frame loop that Unity's player runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Anything the engine owns; a destroyed object counts as null.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null) && !obj.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bothAlive = a && b;
			if (bothAlive)
			{
				return ReferenceEquals(a, b);
			}
			return !a && !b;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Clones the whole GameObject with its children and components into the scene. Public fields
		/// are copied; those that point inside the cloned hierarchy point at the clones.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
			Component component = original as Component;
			GameObject root = component ? component.gameObject : original as GameObject;
			Object.CloneHierarchy(root, null, clones);
			foreach (KeyValuePair<Object, Object> pair in clones)
			{
				bool copiesFields = pair.Key is Component && !(pair.Key is Transform);
				if (copiesFields)
				{
					Object.CopyFields(pair.Key, pair.Value, clones);
				}
			}
			return (T)clones[original];
		}

		/// <summary>
		/// The object goes at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			bool alive = obj;
			if (alive)
			{
				Player.doomed.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			bool alive = obj;
			if (alive)
			{
				obj.destroyed = true;
				GameObject gameObject = obj as GameObject;
				bool isGameObject = obj is GameObject;
				if (isGameObject)
				{
					Player.objects.Remove(gameObject);
					gameObject.transform.children.ForEach(child => Object.DestroyNow(child.gameObject));
					gameObject.components.ForEach(Object.DestroyNow);
				}
				Player.Call(obj as MonoBehaviour, "OnDestroy");
			}
		}

		private static void CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> clones)
		{
			GameObject copy = new GameObject(source.name);
			copy.SetActive(source.activeSelf);
			copy.transform.position = source.transform.position;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.eulerAngles = source.transform.eulerAngles;
			copy.transform.parent = parent;
			clones[source] = copy;
			clones[source.transform] = copy.transform;
			foreach (Component component in source.components.Skip(1))
			{
				Component clone = (Component)Activator.CreateInstance(component.GetType());
				clone.gameObject = copy;
				copy.components.Add(clone);
				clones[component] = clone;
			}
			foreach (Transform child in source.transform.children)
			{
				Object.CloneHierarchy(child.gameObject, copy.transform, clones);
			}
		}

		private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> clones)
		{
			for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(source);
					Object clone = null;
					bool insideHierarchy = value is Object && clones.TryGetValue((Object)value, out clone);
					field.SetValue(copy, insideHierarchy ? clone : value);
				}
			}
		}
	}

	public class GameObject : Object
	{
		public GameObject(string name)
		{
			this.name = name;
			this.transform = new Transform();
			this.transform.gameObject = this;
			this.components.Add(this.transform);
			Player.objects.Add(this);
		}

		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public bool activeSelf { get; private set; } = true;

		internal bool activeInHierarchy
		{
			get
			{
				Transform parent = this.transform.parent;
				return this.activeSelf && (!parent || parent.gameObject.activeInHierarchy);
			}
		}

		/// <summary>
		/// Only sets the flag. Unity also sends OnEnable or OnDisable to the object's behaviours.
		/// </summary>
		public void SetActive(bool value)
		{
			this.activeSelf = value;
		}

		public T GetComponent<T>() where T : Component
		{
			return this.components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			this.components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get
			{
				return this.gameObject.transform;
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return this.gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Transform : Component
	{
		/// <summary>
		/// A plain world-space field. Moving a parent leaves its children in place, unlike Unity,
		/// where children follow their parent.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		internal Vector3 eulerAngles;
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Transform parent
		{
			get
			{
				return this.parentTransform;
			}
			set
			{
				this.parentTransform?.children.Remove(this);
				this.parentTransform = value;
				value?.children.Add(this);
			}
		}

		public void Rotate(Vector3 eulers)
		{
			this.eulerAngles += eulers;
		}
	}

	/// <summary>
	/// The host's side of the engine: the scene's objects and the frame loop of Unity's player.
	/// </summary>
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();

		/// <summary>
		/// Takes a finished prefab and its children out of the scene: assets get no Start or Update.
		/// </summary>
		public static void Asset(GameObject prefab)
		{
			Player.objects.Remove(prefab);
			prefab.transform.children.ForEach(child => Player.Asset(child.gameObject));
		}

		/// <summary>
		/// Start before a behaviour's first Update, Update for enabled behaviours of active objects,
		/// then the destroys of the frame.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			MonoBehaviour[] behaviours = Player.objects.SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToArray();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				bool starts = !behaviour.started && Player.Runs(behaviour);
				if (starts)
				{
					behaviour.started = true;
					Player.Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				bool updates = behaviour.started && Player.Runs(behaviour);
				if (updates)
				{
					Player.Call(behaviour, "Update");
				}
			}
			Input.buttonsHeld.CopyTo(Input.buttonsBefore, 0);
			for (int i = 0; i < Player.doomed.Count; i++)
			{
				Object.DestroyNow(Player.doomed[i]);
			}
			Player.doomed.Clear();
		}

		private static bool Runs(MonoBehaviour behaviour)
		{
			return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		internal static void Call(MonoBehaviour behaviour, string message)
		{
			MethodInfo method = behaviour?.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
