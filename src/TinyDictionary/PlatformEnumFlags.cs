namespace TinyDictionary
{
	/// <summary>
	/// The platforms a PlatformGameObject entry is for; one entry may name several.
	/// </summary>
	[System.Flags]
	public enum PlatformEnumFlags
	{
		Windows = 1,
		Mac = 2,
		Linux = 4,
		iOS = 8,
		Android = 16,
		WSA = 32,
		WebGL = 64,
		UNKNOWN = 128
	}
}
