/*
 * Fills the Text component on the same object with the localized string for stringKey. It also
 * switches that Text's font to the one stored at Resources/Font/<language>/<fontId>. This runs on
 * Start and again each time Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextStringReplacer : MonoBehaviour
{
    public string stringKey;

    public string[] replaceArgs;

    private Text txt;

    public int fontId = 1;

    void Start()
    {
        UpdateData();
    }

    public void Refresh()
    {
        UpdateData();
    }

    /// <summary>
    /// データを更新する
    /// </summary>
    private void UpdateData()
    {
        if (txt == null)
        {
            txt = GetComponent<Text>();
        }

        // テキストに反映.
        if (txt != null)
        {
            // An empty or null key leaves the text as it is but still updates the font.
            if (stringKey != string.Empty && stringKey != null)
            {
                txt.text = StringMasterManager.Instance.Get(stringKey, replaceArgs);
            }

            // フォントを反映
            string langName = StringMasterManager.Instance.GetCurrentLangName();
            // English reuses the ja font set; if no font is found at the path, the current font
            // stays.
            if (langName == "en")
            {
                langName = "ja";// 言語素材は少し拝借
            }

            Font font = Resources.Load<Font>("Font/" + langName + "/" + fontId.ToString());
            if (font != null)
            {
                txt.font = font;
            }
        }
    }
}
