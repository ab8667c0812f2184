using UnityEngine;

public enum Languages { English, Vietnamese, Japanese };

[System.Serializable]
public struct ListLanguage
{

    public SystemLanguage Language;
}
