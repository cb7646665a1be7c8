/// <summary>
/// Callback that receives an integer code and a result object of reference type T.
/// </summary>
public delegate void CommandCallback<T>(int code, T obj) where T : class;
