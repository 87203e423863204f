/*
 * Serializable currency limits: two dictionaries mapping a currency name to its maximum and to its
 * default amount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MainControlDefinition
{
	public Dictionary<String, int> CurrenciesMaximum = new Dictionary<String, int>();
	public Dictionary<String, int> CurrenciesDefault = new Dictionary<String, int>();

}
