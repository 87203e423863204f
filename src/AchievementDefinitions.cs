/*
 * Serializable container of achievement entries, each holding an id and a useId string that both
 * default to empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AchievementDefinition {
	public string id = string.Empty;
	public string useId = string.Empty;
}

[Serializable]
public class AchievementDefinitions {
	public List<AchievementDefinition> def = new List<AchievementDefinition>();
}
