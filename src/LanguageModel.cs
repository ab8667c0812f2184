/*
 * Loads localized strings for one language from the Language text asset into a key lookup, and
 * reloads on ON_CHANGE_LANGUAGE before posting ON_UPDATE_LANGUAGE so listeners can refresh. Other
 * code reads strings through the static Instance and getText.
 */
using UnityEngine;

/// <summary>
/// Order matters: InitLang compares (int)Languages with each entry's IDLanguage, so English is 0,
/// Vietnamese 1 and Japanese 2.
/// </summary>
public enum Languages { English, Vietnamese, Japanese };

[System.Serializable]
public struct ListLanguage
{

    public SystemLanguage Language;
}

// The texts file in Resources: every key in every language.
[System.Serializable]
public class LanguageData {
    public ListText[] texts;
}

public class LanguageModel : MonoBehaviour
{
    public static LanguageModel Instance;
    System.Collections.Generic.Dictionary<string, string> texts = new System.Collections.Generic.Dictionary<string, string>();

    void Awake()
    {
        Instance = this;
        this.RegisterListener(EVENT_ID.ON_CHANGE_LANGUAGE, (sender, param) =>
        {
            InitLang(GameState.Language);
            this.PostEvent(EVENT_ID.ON_UPDATE_LANGUAGE);
        });
    }

    public void InitLang(SystemLanguage lang)
    {
        Languages language = Languages.English;
        // Any other system language falls back to English.
        if (lang == SystemLanguage.Vietnamese) language = Languages.Vietnamese;
        if (lang == SystemLanguage.Japanese) language = Languages.Japanese;
        TextAsset file = Resources.Load<TextAsset>("Language");
        // Cleared first so keys from the previous language don't linger.
        texts.Clear();
        foreach (ListText item in JsonUtility.FromJson<LanguageData>(file.text).texts)
        {
            if (item.IDLanguage == (int)language)
                texts[item.name] = item.txtText;
        }
    }

    // A missing key gives the key itself.
    public string getText(string key)
    {
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}
