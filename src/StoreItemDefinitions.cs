/*
 * Serializable list of store item definitions, initialised empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StoreItemDefinitions {
	public List<StoreItemDefinition> def = new List<StoreItemDefinition>();
}
