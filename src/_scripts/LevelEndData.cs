/// <summary>
/// Plain data about a finished level: result, points, place, terms, task numbers, moves and time
/// used and given, and stars.
/// </summary>
public class LevelEndData
{
    public bool IsWin;
    public LevelType Type;
    public int Points;
    public int Season;
    public int LevelNumber;
    public TermsData Terms;

    public int Task1Number;
    public int Task2Number;
    public int Task3Number;

    public int UsedMoves;
    public int UsedTime;

    public int Moves;
    public int Time;
    public int Stars;
}
