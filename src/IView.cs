/// <summary>
/// View types implement OnMessage, and each call receives one IMessage.
/// </summary>
public interface IView
{
	void OnMessage(IMessage message);
}
