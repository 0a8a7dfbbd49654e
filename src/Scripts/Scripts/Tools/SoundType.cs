/// <summary>
/// The sounds SoundManager plays; the scenes give a clip for each (SoundData).
/// </summary>
public enum SoundType
{
    Bug,
    Buttterfly,
    Click,
    Crate,
    Drop,
    Explosion,
    ExplosionBomb,
    LevelLoose,
    LevelStart,
    LevelWin,
    LifeRestored,
    LightningScientist,
    Line1,
    Line2,
    Line3,
    Line4,
    Metal,
    MouseOver,
    Sand,
    Score,
    Slot,
    Stone,
    Swap,
    TargetsAll,
    Tornado
}
