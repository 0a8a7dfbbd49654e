/*
 * Keeps the language, music and sound settings and converts them to and from JSON. The defaults
 * are English with music and sound on. Reading changes a setting only when its key is present, so
 * missing keys keep the defaults. The language is stored as its integer enum value.
 */
using JsonObject;

public class UserOptions
{
    private const string LANGUAGE_KEY = "language";
    private const string MUSIC_KEY = "music";
    private const string SOUND_KEY = "sound";

    public LangType Language = LangType.EN;
    public bool Music = true;
    public bool Sound = true;

    public void ReadFromJson(JSON json)
    {
        if (json[LANGUAGE_KEY] != null)
        {
            Language = (LangType)json.ToInt(LANGUAGE_KEY);
        }

        if (json[MUSIC_KEY] != null)
        {
            Music = json.ToBoolean(MUSIC_KEY);
        }

        if (json[SOUND_KEY] != null)
        {
            Sound = json.ToBoolean(SOUND_KEY);
        }
    }

    public JSON ToJsonObject()
    {
        JSON json = new JSON();
        json.fields.Add(LANGUAGE_KEY, (int)Language);
        json.fields.Add(MUSIC_KEY, Music);
        json.fields.Add(SOUND_KEY, Sound);
        return json;
    }
}
