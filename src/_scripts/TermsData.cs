/// <summary>
/// The terms of a level: the moves or the seconds it gives (a time level has no moves), and the points
/// for its bronze, silver and gold star.
/// </summary>
public class TermsData
{
    public int Moves;
    public int Time;
    public int Bronze;
    public int Silver;
    public int Gold;

    public bool IsHasMoves
    {
        get { return Moves > 0; }
    }
}
