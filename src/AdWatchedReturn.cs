/*
 * Serializable result of a watched ad: a success flag, error text, and the coins, gems and items
 * granted.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AdWatchedReturn
{
    public bool success;

    public string error = string.Empty;

    public int coins;

    public int gems;

    public List<string> items = new List<string>();

    public AdWatchedReturn()
    {
    }
}
