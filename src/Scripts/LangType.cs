using System;
/// <summary>
/// Type of languages. You can add new ones here.
/// </summary>
public enum LangType { RU=1, EN, CN, PT, IT, ES, TR, KR, JP, FR, DE, AR }
