// Stand-in for Easy Save 3: each save file is one JSON file of keys beside the program, which later runs read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public static class ES3
{
	static string PathOf(string filePath) => Path.Combine(AppContext.BaseDirectory, filePath);

	static Dictionary<string, JsonElement> Read(string filePath) =>
		File.Exists(PathOf(filePath)) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(PathOf(filePath))) : new Dictionary<string, JsonElement>();

	public static bool KeyExists(string key, string filePath) => Read(filePath).ContainsKey(key);

	public static T Load<T>(string key, string filePath) => Read(filePath)[key].Deserialize<T>();

	public static void Save<T>(string key, T value, string filePath)
	{
		Dictionary<string, JsonElement> values = Read(filePath);
		values[key] = JsonSerializer.SerializeToElement(value);
		File.WriteAllText(PathOf(filePath), JsonSerializer.Serialize(values));
	}
}

[AttributeUsage(AttributeTargets.Field)]
public class ES3NonSerializable : Attribute
{
}
