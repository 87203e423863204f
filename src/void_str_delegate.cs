/// <summary>
/// A handler that takes one string: PlayFabClientPlugin.playerID_event hands the player id on through
/// it.
/// </summary>
public delegate void void_str_delegate(string s);
