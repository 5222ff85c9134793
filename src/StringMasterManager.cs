/*
 * Singleton that returns localized strings. Awake loads the string table and settles the current
 * language, taken from PlayerPrefs or, on first run, from the device language. Get finds a row by
 * key, picks the column for the current language, substitutes numbered [pN] placeholders and turns
 * literal \n sequences into line breaks. ChangeCurrentLangName steps through the five supported
 * languages and saves the choice.
 */
using UnityEngine;
using System.Text;
using System;

/// <summary>
/// イイ感じに文字列を送出します.
/// </summary>
public class StringMasterManager : MasterManager
{
    private static StringMasterManager _instance;

    /// <summary>
    /// The first read creates a new GameObject carrying this component and marks it
    /// DontDestroyOnLoad, so Awake loads the table once for the whole session.
    /// </summary>
    public static StringMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("StringMasterManager").AddComponent<StringMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private StringMasterTable table;

    /// <summary>
    /// Cycle order for ChangeCurrentLangName: en, ja, ko, tc, sc, then back to en.
    /// </summary>
    private string[] LANG_NAME_LIST = new string[] { "en","ja","ko", "tc", "sc" };

    void Awake()
    {
        table = new StringMasterTable();
        table.Load();
        InitCurrentLangName();
    }

    /// <summary>
    /// 現在の言語名のセーブキー
    /// </summary>
    private const string LANG_NAME_SAVE_KEY = "LANG_SAVE_KEY";

    /// <summary>
    /// 現在の言語の取得
    /// </summary>
    private string GetSaveLangName()
    {
        string langName = PlayerPrefs.GetString(LANG_NAME_SAVE_KEY);
        // GetString returns an empty string for a missing key, so a first run detects the language
        // from the device and stores it.
        if (langName == string.Empty)
        {
            langName = GetLangNameFromDeviceSettings();
            SetSaveLangName(langName);
        }
        return langName;
    }

    /// <summary>
    /// 正規で使う言語名を設定する.
    /// </summary>
    private void SetSaveLangName(string langName)
    {
        PlayerPrefs.SetString(LANG_NAME_SAVE_KEY, langName);
    }

    private string GetLangNameFromDeviceSettings()
    {
        string langName = string.Empty;
        // Simplified Chinese maps to sc, Traditional and generic Chinese map to tc, Korean to ko,
        // Japanese to ja, and every other language to en.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
                langName = "sc";
                break;
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
                langName = "tc";
                break;
            case SystemLanguage.Korean:
                langName = "ko";
                break;
            case SystemLanguage.Japanese:
                langName = "ja";
                break;
            default:
                langName = "en";
                break;
        }
        return langName;
    }

    /// <summary>
    /// 現在の言語
    /// </summary>
    private string currentLangName = string.Empty;

    /// <summary>
    /// 現在の言語を初期化する.
    /// </summary>
    private void InitCurrentLangName()
    {
        currentLangName = GetSaveLangName();
    }

    /// <summary>
    /// 現在の言語を変更する.
    /// </summary>
    public void ChangeCurrentLangName()
    {
        int nowIndex = 0;
        for (int i = 0; i < LANG_NAME_LIST.Length; i++)
        {
            if (currentLangName == LANG_NAME_LIST[i])
            {
                nowIndex = i;
                break;
            }
        }

        // From sc, index 4 and the last entry, the index wraps to 0 and gives en; a name not in
        // the list leaves nowIndex at 0, so the next language is ja.
        if (nowIndex >= LANG_NAME_LIST.Length - 1)
        {
            nowIndex = 0;
        }
        else
        {
            nowIndex++;
        }

        currentLangName = LANG_NAME_LIST[nowIndex];
        SetSaveLangName(currentLangName);
    }

    public string GetCurrentLangName()
    {
        // If the name is still empty, it is loaded from the saved setting or the device language
        // before being returned.
        if (currentLangName == string.Empty)
        {
            InitCurrentLangName();
        }

        return currentLangName;
    }


    private StringMaster GetMasterData(string key)
    {
        for(int i = 0; i < table.All.Count; i ++)
        {
            StringMaster stringMaster = table.All[i];
            if (stringMaster.key == key)
            {
                return stringMaster;
            }
        }
        // An unknown key yields a new StringMaster whose text properties keep their default null,
        // so Get returns an empty string.
        return new StringMaster();
    }
    
    /// <summary>
    /// こちらのみを使用して下さい。
    /// </summary>
    public string Get(string key, string[] replaceArgs = null)
    {
        StringMaster stringMaster = GetMasterData(key);
        string str = GetStrByLang(stringMaster);
        if (str == null)
        {
            return string.Empty;
        }

        StringBuilder strBuilder = new StringBuilder(str);

        // 置き換え後文字列指定.
        if (replaceArgs != null && replaceArgs.Length > 0)
        {
            for (int i = 0; i < replaceArgs.Length; i++)
            {
                // Placeholders are 1-based: replaceArgs[0] replaces every [p1] and replaceArgs[1]
                // every [p2]; e.g. "Hi [p1]" with { "Pet" } gives "Hi Pet".
                string defineName = "[p" + (i + 1).ToString() + "]";
                strBuilder.Replace(defineName, replaceArgs[i]);
            }
        }

        // Master text stores line breaks as a backslash followed by n; the conversion runs after
        // substitution, so the same sequence inside arguments also becomes a newline.
        strBuilder.Replace("\\n", "\n");

        return strBuilder.ToString();
    }

    /// <summary>
    /// 使用は非推奨です。上記のGetを使用して下さい。
    /// </summary>
    public string Get(string key, string replaceArg)
    {
        string[] replaceArgs = null;
        // A null argument means no substitution at all, rather than replacing with null.
        if (replaceArg != null)
        {
            replaceArgs = new string[] { replaceArg };
        }

        return Get(key, replaceArgs);
    }

    /// <summary>
    /// 使用は非推奨です。上記のGetを使用して下さい。
    /// </summary>
    public string Get(string key, int replaceArgInt)
    {
        // The number is formatted with ToString() under the current culture before substitution.
        return Get(key, replaceArgInt.ToString());
    }

    /// <summary>
    /// 使用は非推奨です。上記のGetを使用して下さい。
    /// </summary>
    public string Get(string key, float replaceArgFloat)
    {
        return Get(key, replaceArgFloat.ToString());
    }

    /// <summary>
    /// 現在の言語に準じた文字列を返す.
    /// </summary>
    private string GetStrByLang(StringMaster stringMaster)
    {

        // A name that is not recognized falls back to the English column.
        switch (currentLangName)
        {
            case "ko":
                return stringMaster.ko;
            case "tc":
                return stringMaster.tc;
            case "sc":
                return stringMaster.sc;
            case "ja":
                return stringMaster.ja;
            case "en":
                return stringMaster.en;
        }

        return stringMaster.en;
    }
}
