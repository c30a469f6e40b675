// Stand-in for the rest of the Unity engine that the plugin touches: its value types, attributes, animation,
// audio, cursor, scenes, UnityEvent and the UI image; plain versions, not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	[Serializable]
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	[Serializable]
	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity => new Quaternion { w = 1 };
	}

	public static class Random
	{
		public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
	}

	public class WaitForSeconds
	{
		/// <summary>
		/// The seconds are ignored in this stub, while Unity's WaitForSeconds makes a coroutine
		/// that yields it wait that long in scaled time.
		/// </summary>
		public WaitForSeconds(float seconds)
		{
		}
	}

	public class Animator : Behaviour
	{
		internal int state;

		/// <summary>
		/// Only stores the hash, which tests compare with StringToHash; Unity's Animator switches
		/// to that state and plays it.
		/// </summary>
		public void Play(int stateNameHash) => state = stateNameHash;

		public static int StringToHash(string name)
		{
			int hash = 17;
			foreach (char c in name)
				hash = hash * 31 + c;
			return hash;
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		internal readonly List<AudioClip> played = new List<AudioClip>();

		/// <summary>
		/// Only adds the clip to a list for tests to inspect; Unity's PlayOneShot plays the clip
		/// and keeps no such list.
		/// </summary>
		public void PlayOneShot(AudioClip clip) => played.Add(clip);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TextAreaAttribute : Attribute
	{
		public TextAreaAttribute(int minLines, int maxLines)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string menuName;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly bool valid;

		internal Scene(bool valid) => this.valid = valid;

		public bool IsValid() => valid;
	}
}

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		internal readonly List<(Object target, MethodInfo method, object[] args)> calls = new List<(Object, MethodInfo, object[])>();

		public void Invoke()
		{
			foreach ((Object target, MethodInfo method, object[] args) in calls)
				method.Invoke(target, args);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
	}

	public class Image : Graphic
	{
	}
}
