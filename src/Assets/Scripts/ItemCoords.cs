public class ItemCoords
{
    public int I;
    public int J;

    public ItemCoords(int i, int j)
    {
        I = i;
        J = j;
    }

    /// <summary>
    /// True only inside the zero-based TILES_HORIZONTAL by TILES_VERTICAL grid.
    /// </summary>
    public bool OnField()
    {
        return I >= 0 && I < Constants.TILES_HORIZONTAL && J >= 0 && J < Constants.TILES_VERTICAL;
    }

    public override string ToString()
    {
        return "(" + I + ", " + J + ")";
    }
}
