using UnityEngine;

/// <summary>
/// Saves bools in PlayerPrefs as int 1 or 0, because PlayerPrefs has no bool type.
/// </summary>
public class PlayerPrefsX  {
    /// <summary>
    /// 给bool值对应的名称命名并保存到PlayerPrefs中起来
    /// Bool：是非型数据
    /// </summary>
    /// <param name="name"></param>
    /// <param name="booleanValue"></param>
    public static void SetBool(string name, bool booleanValue)
    {
        PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
    }

    /// <summary>
    /// 把一个int值变成bool值
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool GetBool(string name)
    {
        // Any stored value other than 1, including a missing key read as 0, gives false.
        return PlayerPrefs.GetInt(name) == 1 ? true : false;
    }

    /// <summary>
    /// 对应name是否存在  如果存在返回其数值，如果不存在返回默认值
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static bool GetBool(string name, bool defaultValue)
    {
        // Uses defaultValue only when the key is missing, so a saved false is still returned.
        if (PlayerPrefs.HasKey(name))
        {
            return GetBool(name);
        }
        return defaultValue;
    }
}
