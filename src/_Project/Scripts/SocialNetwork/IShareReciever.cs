/// <summary>
/// Implemented by objects that are told when a share ends.
/// </summary>
public interface IShareReciever
{
    void OnShareEnds();
}
