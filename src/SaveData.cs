/*
 * Saves objects as JSON strings in PlayerPrefs under a key. GetClass returns the given default
 * only when the key is absent. Save writes PlayerPrefs out, and Clear deletes every key, other
 * settings included.
 */
using UnityEngine;

/// <summary>
/// クラスをJSONにしてPlayerPrefsに保存する
/// </summary>
public class SaveData
{
    public static void SetClass<T>(string key, T obj)
    {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(obj));
    }

    /// <summary>
    /// 保存されていなければdefaultValueを返す
    /// </summary>
    public static T GetClass<T>(string key, T defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        return JsonUtility.FromJson<T>(PlayerPrefs.GetString(key));
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
    }
}
