/// <summary>
/// Plain counts; IsHasMoves is true only when Moves is positive.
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
