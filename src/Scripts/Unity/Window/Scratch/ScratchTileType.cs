// The pictures under the sand of a scratch tile; Any stands for every picture in a row of the scratch_info table.
// Used as an array index: the values start at 0 and follow each other.
public enum ScratchTileType
{
    Palm = 0,
    Ship,
    Lighthouse,
    Any,
}
