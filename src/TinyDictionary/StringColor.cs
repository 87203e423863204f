/*
 * Maps strings to colors in an inspector-editable form; StringColor closes TinyDictionary over the
 * StringColorPair entry type.
 */
using System;

using UnityEngine;

namespace TinyDictionary
{
	/// <summary>
	/// As a class, an unmatched lookup yields null, so TinyDictionary's indexer throws
	/// KeyNotFoundException.
	/// </summary>
	[Serializable]
	public class StringColorPair : IPair<string, Color>
	{
		[SerializeField]
		private string _key;
		[SerializeField]
		private Color _item;

		public string key
		{
			get { return _key; }
			set { _key = value; }
		}

		public Color item
		{
			get { return _item; }
			set { _item = value; }
		}
	}

	[Serializable]
	public class StringColor : TinyDictionary<string, Color, StringColorPair>
	{
	}
}
