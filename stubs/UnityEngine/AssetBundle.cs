// Stand-in for Unity's asset bundles and serialization. A bundle here is a JSON object whose keys are asset paths:
// a ScriptableObject or clip is {"type": "Full.Type.Name", "fields": {...}}; a prefab is {"name": "...",
// "active": false (optional), "components": {"Full.Type.Name": {fields}}, "children": [prefab objects]}.
// "@Assets/..." names another asset of the bundle, "#Child/Grandchild" an object of the same prefab ("#" its root);
// a UnityEvent is a list of {"target": ref, "method": "Name", "arg": value}. Not Unity's code or format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// Load builds each asset once and caches it before filling its fields, so assets that refer to
	/// each other get the same instance. Prefab objects are built outside the scene, with their
	/// components attached but not woken. Fields are filled only once the whole tree exists, so "#"
	/// paths can reach any object, and each reference is narrowed to the GameObject or to its
	/// component of the field's type. Serialization finds types by full name, applies Unity's field
	/// rules and empty defaults, and copies fields when objects are cloned.
	/// </summary>
	public class AssetBundle : Object
	{
		Dictionary<string, JsonElement> assets;
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path) =>
			new AssetBundle { name = Path.GetFileName(path), assets = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) };

		public T LoadAsset<T>(string name) where T : Object => Load(name) as T;

		Object Load(string path)
		{
			if (loaded.TryGetValue(path, out Object asset))
				return asset;
			if (!assets.TryGetValue(path, out JsonElement json))
				return null;
			if (!json.TryGetProperty("type", out JsonElement type))
			{
				List<(Component, JsonElement)> components = new List<(Component, JsonElement)>();
				GameObject root = Build(json, null, components);
				root.name = Path.GetFileNameWithoutExtension(path);
				loaded[path] = root;
				foreach ((Component component, JsonElement fields) in components)
					Fill(component, fields, root);
				return root;
			}
			asset = (Object)Activator.CreateInstance(Serialization.Find(type.GetString()), true);
			asset.name = Path.GetFileNameWithoutExtension(path);
			loaded[path] = asset;
			json.TryGetProperty("fields", out JsonElement assetFields);
			Fill(asset, assetFields, null);
			if (asset is ScriptableObject)
				asset.Send("OnEnable");
			return asset;
		}

		static GameObject Build(JsonElement json, Transform parent, List<(Component, JsonElement)> components)
		{
			GameObject gameObject = new GameObject(json.TryGetProperty("name", out JsonElement name) ? name.GetString() : "", false);
			if (json.TryGetProperty("active", out JsonElement active))
				gameObject.activeSelf = active.GetBoolean();
			if (json.TryGetProperty("components", out JsonElement list))
				foreach (JsonProperty component in list.EnumerateObject())
					components.Add((gameObject.Attach(Serialization.Find(component.Name)), component.Value));
			gameObject.transform.parent = parent;
			if (json.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement child in children.EnumerateArray())
					Build(child, gameObject.transform, components);
			return gameObject;
		}

		object Fill(object target, JsonElement fields, GameObject root)
		{
			if (fields.ValueKind == JsonValueKind.Object)
				foreach (JsonProperty field in fields.EnumerateObject())
				{
					// A JSON field that the type lacks throws MissingFieldException here; Unity
					// ignores serialized data for fields it does not find.
					FieldInfo info = Serialization.Fields(target.GetType()).FirstOrDefault(f => f.Name == field.Name)
						?? throw new MissingFieldException(target.GetType().FullName, field.Name);
					info.SetValue(target, Read(field.Value, info.FieldType, root));
				}
			Serialization.Defaults(target);
			return target;
		}

		object Read(JsonElement json, Type type, GameObject root)
		{
			if (json.ValueKind == JsonValueKind.Null)
				return null;
			if (typeof(Object).IsAssignableFrom(type))
				return Reference(json.GetString(), type, root);
			if (type == typeof(UnityEvent))
			{
				UnityEvent unityEvent = new UnityEvent();
				foreach (JsonElement call in json.EnumerateArray())
				{
					Object found = Reference(call.GetProperty("target").GetString(), typeof(Object), root);
					bool hasArg = call.TryGetProperty("arg", out JsonElement arg);
					(Object target, MethodInfo method) = (found is GameObject gameObject ? gameObject.components.Prepend<Object>(gameObject) : new[] { found })
						.SelectMany(t => t.GetType().GetMethods().Select(m => (t, m)))
						.First(c => c.m.Name == call.GetProperty("method").GetString() && c.m.GetParameters().Length == (hasArg ? 1 : 0));
					unityEvent.calls.Add((target, method, hasArg ? new[] { Read(arg, method.GetParameters()[0].ParameterType, root) } : null));
				}
				return unityEvent;
			}
			if (json.ValueKind == JsonValueKind.Array)
				return Serialization.List(type, json.EnumerateArray().Select(element => Read(element, Serialization.Item(type), root)));
			if (json.ValueKind == JsonValueKind.Object)
				return Fill(Activator.CreateInstance(type, true), json, root);
			return json.Deserialize(type);
		}

		Object Reference(string reference, Type type, GameObject root)
		{
			Object found = root;
			if (reference.StartsWith('@'))
				found = Load(reference.Substring(1));
			else
				foreach (string child in reference.Substring(1).Split('/', StringSplitOptions.RemoveEmptyEntries))
					found = ((GameObject)found).transform.children.First(t => t.gameObject.name == child).gameObject;
			if (found == null || type.IsInstanceOfType(found))
				return found;
			GameObject gameObject = found as GameObject ?? ((Component)found).gameObject;
			return type == typeof(GameObject) ? gameObject : gameObject.GetComponent(type);
		}
	}

	// Unity's rules for what it keeps of an object: public and [SerializeField] fields, empty rather than null.
	internal static class Serialization
	{
		internal static Type Find(string name) =>
			AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ?? throw new TypeLoadException(name);

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (; type != typeof(object); type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)))
						yield return field;
		}

		static bool IsClass(Type type) => type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false);
		static bool IsList(Type type) => type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

		internal static void Defaults(object target)
		{
			foreach (FieldInfo field in Fields(target.GetType()))
			{
				Type type = field.FieldType;
				if (field.GetValue(target) != null)
					continue;
				if (type == typeof(string))
					field.SetValue(target, "");
				else if (type.IsArray)
					field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				else if (IsList(type) || IsClass(type))
					field.SetValue(target, Defaulted(Activator.CreateInstance(type, true)));
			}
		}

		internal static Type Item(Type list) => list.IsArray ? list.GetElementType() : list.GetGenericArguments()[0];

		internal static IList List(Type type, IEnumerable<object> items)
		{
			object[] values = items.ToArray();
			IList list = type.IsArray ? Array.CreateInstance(Item(type), values.Length) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < values.Length; i++)
			{
				if (type.IsArray)
					list[i] = values[i];
				else
					list.Add(values[i]);
			}
			return list;
		}

		static object Defaulted(object target)
		{
			Defaults(target);
			return target;
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> copies)
		{
			foreach (FieldInfo field in Fields(from.GetType()))
				field.SetValue(to, Copy(field.GetValue(from), field.FieldType, copies));
		}

		static object Copy(object value, Type type, Dictionary<Object, Object> copies)
		{
			if (value is Object reference)
				return copies.TryGetValue(reference, out Object copy) ? copy : reference;
			if (value is IList list && IsList(type))
				return List(type, list.Cast<object>().Select(item => Copy(item, Item(type), copies)));
			if (value != null && IsClass(type))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, copies);
				return copy;
			}
			return value;
		}
	}
}
