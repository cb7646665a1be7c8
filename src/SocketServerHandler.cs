/// <summary>
/// Handler that takes one object of reference type T and returns nothing.
/// </summary>
public delegate void SocketServerHandler<T>(T obj) where T : class;
