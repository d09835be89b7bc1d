// Stand-in for Easy Save 3 (ES3): each key's value kept as JSON in one save file under
// Application.persistentDataPath, loaded into a new object field by field.
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES3
{
    static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

    static JsonObject Read() => File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)).AsObject() : new JsonObject();

    static void Write(JsonObject file)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, file.ToJsonString());
    }

    public static void Save<T>(string key, T value)
    {
        var file = Read();
        file[key] = JsonSerializer.SerializeToNode(value, Serializer.Options);
        Write(file);
    }

    public static T Load<T>(string key)
    {
        var value = RuntimeHelpers.GetUninitializedObject(typeof(T));
        Serializer.Populate(value, Read()[key].AsObject());
        return (T)value;
    }

    public static bool KeyExists(string key) => Read().ContainsKey(key);

    public static void DeleteKey(string key)
    {
        var file = Read();
        if (file.Remove(key)) Write(file);
    }
}
