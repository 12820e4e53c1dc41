using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Game state kept as a JSON file (public fields) under Application.persistentDataPath.
/// </summary>
public static class SavedFile {
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	static string PathOf(string name) { return Path.Combine(Application.persistentDataPath, name); }

	/// <summary>A new T when nothing was saved yet.</summary>
	public static T Load<T>(string name) where T : new() {
		return File.Exists(PathOf(name)) ? JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(name)), options) : new T();
	}

	public static void Save(string name, object data) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(PathOf(name), JsonSerializer.Serialize(data, data.GetType(), options));
	}
}
