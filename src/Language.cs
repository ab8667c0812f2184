/// <summary>
/// Serializable records: a code name, and one localized text per key and language id.
/// </summary>
[System.Serializable]
public struct ListCode {
    public string name;
}

[System.Serializable]
public struct ListText {
    public string name;
    public string txtText;
    public int IDLanguage;
}
