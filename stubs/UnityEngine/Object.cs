// Stand-in for the Unity engine's objects: game objects in a scene, their components and the messages
// (Awake, OnEnable, OnDisable, Start) that the engine sends them; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	/// <summary>
	/// Every object in the scene is held in a static live list, and a GameObject's Transform is
	/// always its first component. Behaviours are woken when they are added to or activated in the
	/// scene, then wait in a queue until MonoBehaviour.Frame sends Start. Send invokes the first
	/// parameterless method with the message's name, searching from the most derived type upward.
	/// </summary>
	public class Object
	{
		public string name { get; set; }

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)((GameObject)(Object)original).Clone(parent);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)(Object)((GameObject)(Object)original).Clone(parent, position, rotation);

		/// <summary>
		/// Destruction here is immediate and only affects game objects, so a component passed in
		/// stays in place; Unity removes components and defers both kinds of destruction to the end
		/// of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is not GameObject gameObject || gameObject.destroyed)
				return;
			bool active = gameObject.activeInHierarchy;
			foreach (GameObject destroyed in gameObject.Tree())
			{
				destroyed.destroyed = true;
				GameObject.live.Remove(destroyed);
			}
			if (active)
				gameObject.Notify(false);
			gameObject.transform.parent = null;
		}

		public static T FindObjectOfType<T>() where T : Object =>
			GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();

		internal void Send(string message)
		{
			for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (method != null)
				{
					method.Invoke(this, null);
					return;
				}
			}
		}
	}

	public class ScriptableObject : Object
	{
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool destroyed;
		bool inScene;

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			components.Add(new Transform { gameObject = this });
			if (inScene)
				live.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public Scene scene => new Scene(inScene);
		public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type)
		{
			Component component = Attach(type);
			if (inScene && activeInHierarchy && component is MonoBehaviour behaviour)
				behaviour.Wake();
			return component;
		}

		internal Component Attach(Type type)
		{
			if (type.IsInstanceOfType(transform))
				return transform;
			if (typeof(Graphic).IsAssignableFrom(type))
				Attach(typeof(RectTransform));
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			Serialization.Defaults(component);
			if (component is Transform)
				components[0] = component;
			else
				components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		public void SetActive(bool value)
		{
			if (value == activeSelf)
				return;
			bool was = activeInHierarchy;
			activeSelf = value;
			if (inScene && was != activeInHierarchy)
				Notify(value);
		}

		internal void Notify(bool enable)
		{
			foreach (Component component in components.ToArray())
			{
				if (enable && !activeInHierarchy)
					return;
				if (component is not MonoBehaviour behaviour)
					continue;
				if (enable && !behaviour.awoken)
					behaviour.Wake();
				else if (behaviour.enabled)
					behaviour.Send(enable ? "OnEnable" : "OnDisable");
			}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf && (activeInHierarchy || !enable))
					child.gameObject.Notify(enable);
		}

		internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(child => child.gameObject.Tree()).Prepend(this);

		internal GameObject Clone(Transform parent, Vector3? position = null, Quaternion? rotation = null)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy(parent, copies);
			foreach (KeyValuePair<Object, Object> pair in copies)
				if (pair.Key is Component)
					Serialization.CopyFields(pair.Key, pair.Value, copies);
			copy.name = name + "(Clone)";
			if (position != null)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			foreach (GameObject gameObject in copy.Tree())
			{
				gameObject.inScene = true;
				live.Add(gameObject);
			}
			if (copy.activeInHierarchy)
				copy.Notify(true);
			return copy;
		}

		GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(name, false) { activeSelf = activeSelf };
			copies[this] = copy;
			foreach (Component component in components)
				copies[component] = copy.Attach(component.GetType());
			copy.transform.parent = parent;
			foreach (Transform child in transform.children)
				child.gameObject.Copy(copy.transform, copies);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
		internal bool awoken;

		/// <summary>
		/// The routine runs to its end at once, whatever it yields; Unity resumes it over later
		/// frames.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
			}
		}

		internal void Wake()
		{
			awoken = true;
			Send("Awake");
			if (gameObject.activeInHierarchy && enabled)
				Send("OnEnable");
			starting.Add(this);
		}

		// One frame of the engine: behaviours made since the last one, and active, get their Start.
		internal static void Frame()
		{
			foreach (MonoBehaviour behaviour in starting.ToArray())
				if (behaviour.gameObject.activeInHierarchy && behaviour.enabled)
				{
					starting.Remove(behaviour);
					behaviour.Send("Start");
				}
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			// Only parent offsets are added here; Unity also applies the parents' rotation and
			// scale.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;

		public enum Axis { Horizontal, Vertical }

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal)
				sizeDelta.x = size;
			else
				sizeDelta.y = size;
		}
	}
}
