/*
 * Persists small key/value settings and plain text files under Application.persistentDataPath,
 * storing every file as Base64 of its UTF-8 text. Each typed SaveValue, LoadValue, HasValue or
 * RemoveValue call reads the whole file through LoadDictionary. LoadDictionary Base64-decodes the
 * file and parses the JSON with JsonUtility into a string dictionary, using the parallel key and
 * value lists of Serialization<TKey, TValue>. Writes go back through SaveDictionary, which
 * rewrites the entire file. Converters turn typed values into stored strings and back, and the
 * int, float and string overloads only pick the matching converter. Nothing is cached between
 * calls, so every operation reads the file from disk.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.IO;
using System.Text;

public static class DataManager
{
    #region Public Method

    public static bool SaveValue(string key, int value, string fileName = "data")
    {
        return SaveValue(key, value, new IntConverter(), fileName);
    }

    public static bool SaveValue(string key, float value, string fileName = "data")
    {
        return SaveValue(key, value, new FloatConverter(), fileName);
    }

    public static bool SaveValue(string key, string value, string fileName = "data")
    {
        return SaveValue(key, value, new StringConverter(), fileName);
    }

    /// <summary>
    /// Read-modify-write: the whole file is loaded, the one key is set or overwritten, and the
    /// whole file is written back. False means a null or empty file name. A file that fails to
    /// decode loads as an empty dictionary, so saving after that rewrites the file holding only
    /// this key.
    /// </summary>
    public static bool SaveValue<T>(string key, T value, IConverter<T> converter, string fileName = "data")
    {
        var dict = LoadDictionary(fileName);
        if (dict == null)
        {
            return false;
        }

        string data = converter.ToString(value);
        dict[key] = data;

        return SaveDictionary(dict, fileName);
    }

    public static bool LoadValue(string key, out int output, string fileName = "data")
    {
        return LoadValue(key, out output, new IntConverter(), fileName);
    }

    public static bool LoadValue(string key, out float output, string fileName = "data")
    {
        return LoadValue(key, out output, new FloatConverter(), fileName);
    }

    public static bool LoadValue(string key, out string output, string fileName = "data")
    {
        return LoadValue(key, out output, new StringConverter(), fileName);
    }

    public static bool HasValue(string key, string fileName = "data")
    {
        var dict = LoadDictionary(fileName);

        if (dict == null || !dict.ContainsKey(key))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A missing file, a missing key or a bad file name all give default(T) and false. A present
    /// key runs the converter, and any parse exception reaches the caller, for example a stored
    /// "abc" read through IntConverter.
    /// </summary>
    public static bool LoadValue<T>(string key, out T output, IConverter<T> converter, string fileName = "data")
    {
        var dict = LoadDictionary(fileName);
        if (dict == null || !dict.ContainsKey(key))
        {
            output = default(T);
            return false;
        }

        string data = dict[key];
        output = converter.FromString(data);

        return true;
    }

    /// <summary>
    /// Returns true when the key was already absent, and rewrites the file only when something was
    /// actually removed.
    /// </summary>
    public static bool RemoveValue(string key, string fileName = "data")
    {
        var dict = LoadDictionary(fileName);
        if (dict == null)
        {
            return false;
        }

        if (dict.ContainsKey(key))
        {
            dict.Remove(key);
            return SaveDictionary(dict, fileName);
        }

        return true;
    }

    /// <summary>
    /// Text files use the same Base64 encoding as the key/value files but skip the JSON layer. A
    /// missing file returns null, while read or Base64 decode exceptions propagate to the caller.
    /// </summary>
    public static string LoadTextFile(string fileName)
    {
        if (!HasFile(fileName))
        {
            return null;
        }
        var path = Path.Combine(Application.persistentDataPath, fileName);
        string base64Str = File.ReadAllText(path);
        return Decode(base64Str);
    }

    public static bool SaveTextFile(string content, string fileName)
    {
        string base64Str = Encode(content);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), base64Str);
        return true;
    }

    public static bool HasFile(string fileName)
    {
        var path = Path.Combine(Application.persistentDataPath, fileName);
        return File.Exists(path);
    }

    public static void RemoveFile(string fileName)
    {
        if (HasFile(fileName))
        {
            File.Delete(Path.Combine(Application.persistentDataPath, fileName));
        }
    }

    #endregion

    #region Private Method

    /// <summary>
    /// There are three outcomes. A null or empty name gives null so callers can report failure. A
    /// missing file gives an empty dictionary so first saves work. Contents that cannot be decoded
    /// or parsed are logged and also give an empty dictionary. Duplicate keys in the stored lists
    /// make Dictionary.Add throw inside OnAfterDeserialize, and that exception lands in the same
    /// catch.
    /// </summary>
    private static Dictionary<string, string> LoadDictionary(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            Debug.LogError("Invalid file name");
            return null;
        }

        var path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(path))
        {
            return new Dictionary<string, string>();
        }

        string base64Str = File.ReadAllText(path);
        Dictionary<string, string> dict = null;

        try
        {
            dict = JsonUtility.FromJson<Serialization<string, string>>(Decode(base64Str)).ToDictionary();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            dict = new Dictionary<string, string>();
        }

        return dict;
    }

    private static bool SaveDictionary(Dictionary<string, string> data, string fileName)
    {
        if (data == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(fileName))
        {
            Debug.LogError("Invalid file name");
            return false;
        }

        string json = JsonUtility.ToJson(new Serialization<string, string>(data));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), Encode(json));

        return true;
    }

    /// <summary>
    /// Plain UTF-8 to Base64, reversed by Decode; for example "hi" becomes "aGk=".
    /// </summary>
    private static string Encode(string oldData)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(oldData);
        return Convert.ToBase64String(bytes);
    }

    private static string Decode(string oldData)
    {
        byte[] bytes = Convert.FromBase64String(oldData);
        return Encoding.UTF8.GetString(bytes);
    }

    #endregion

    #region Converters

    public class IntConverter : IConverter<int>
    {
        public int FromString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            return int.Parse(value);
        }

        public string ToString(int data)
        {
            return data.ToString();
        }
    }

    /// <summary>
    /// Invariant culture on both sides keeps the decimal separator a dot, so 1.5f is stored as
    /// "1.5" and reads back the same on devices whose locale uses a comma.
    /// </summary>
    public class FloatConverter : IConverter<float>
    {
        public float FromString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        public string ToString(float data)
        {
            return data.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class StringConverter : IConverter<string>
    {
        public string FromString(string value)
        {
            return value;
        }

        public string ToString(string data)
        {
            return data;
        }
    }

    #endregion

    #region Templates

    public interface IConverter<T>
    {
        T FromString(string value);
        string ToString(T data);
    }

    #endregion
}

/// <summary>
/// Wraps a list in an object so that JsonUtility, which serializes objects and their fields, can
/// handle it.
/// </summary>
[Serializable]
public class Serialization<T>
{
    [SerializeField]
    List<T> target;
    public Serialization(List<T> target)
    {
        this.target = target;
    }

    public List<T> ToList()
    {
        return target;
    }
}

/// <summary>
/// JsonUtility cannot serialize a Dictionary. This class copies it into parallel keys and values
/// lists before serialization and rebuilds it after deserialization, through the
/// ISerializationCallbackReceiver hooks.
/// </summary>
[Serializable]
public class Serialization<TKey, TValue> : ISerializationCallbackReceiver
{
    [SerializeField]
    List<TKey> keys;
    [SerializeField]
    List<TValue> values;

    Dictionary<TKey, TValue> target;
    public Serialization(Dictionary<TKey, TValue> target)
    {
        this.target = target;
    }

    public Dictionary<TKey, TValue> ToDictionary()
    {
        return target;
    }

    public void OnBeforeSerialize()
    {
        // Dictionary.Keys and Dictionary.Values enumerate in matching order, so index i in both
        // lists forms one pair.
        keys = new List<TKey>(target.Keys);
        values = new List<TValue>(target.Values);
    }

    public void OnAfterDeserialize()
    {
        // Pairs only up to the shorter list; for example keys [a, b, c] with values [1, 2] rebuild
        // {a:1, b:2} and drop c.
        var count = System.Math.Min(keys.Count, values.Count);
        target = new Dictionary<TKey, TValue>(count);
        for (var i = 0; i < count; ++i)
        {
            target.Add(keys[i], values[i]);
        }
    }
}
