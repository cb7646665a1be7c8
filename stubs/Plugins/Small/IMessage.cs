// Stands in for the message interface that ICommand and IView take (no member of it is called).
public interface IMessage
{
}
