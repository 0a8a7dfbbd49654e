/*
 * Modes of the friend selection window: invite, lives, moves and time.
 */
namespace SelectFriend
{
    public enum WindowMode
    {
        Invite = 0,
        Lives,
        Moves,
        Time,
    }
}
