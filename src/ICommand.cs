/// <summary>
/// Command types implement Execute, and each call receives one IMessage.
/// </summary>
public interface ICommand
{
	void Execute(IMessage message);
}
