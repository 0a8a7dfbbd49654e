/// <summary>
/// Is told by ShareIndication when a post or a request has ended with success.
/// </summary>
public interface IShareReciever
{
    void OnShareEnds();
}
