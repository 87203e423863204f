using UnityEngine;

namespace TinyDictionary
{
	/// <summary>
	/// Marks an enum field to be edited as a mask of flags in the inspector.
	/// </summary>
	public class EnumFlagAttribute : PropertyAttribute
	{
	}
}
