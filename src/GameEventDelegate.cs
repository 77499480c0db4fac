/// <summary>
/// A void handler called with one argument of type T.
/// </summary>
public delegate void GameEventDelegate<T>(T args);
