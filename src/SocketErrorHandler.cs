/// <summary>
/// Handler with no parameters, the same shape as SocketCloseHandler.
/// </summary>
public delegate void SocketErrorHandler();
