/// <summary>
/// Chip kinds numbered implicitly 0 to 4, and Free, listed first, is the default value.
/// </summary>
public enum MakeWord2016OfferChipType
{
    Free,
    Default,
    Fb,
    Vk,
    Ok
}
