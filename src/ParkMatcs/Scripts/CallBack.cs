/// <summary>
/// Callback delegate shapes taking zero, one or two arguments.
/// </summary>
public delegate void CallBack();
public delegate void CallBack<T>(T arg);
public delegate void CallBack<T, X>(T arg1, X arg2);
