/*
 * Maps strings to sprites in an inspector-editable form; StringSprite closes TinyDictionary over
 * the StringSpritePair entry type.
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
	public class StringSpritePair : IPair<string, Sprite>
	{
		[SerializeField]
		private string _key;
		[SerializeField]
		private Sprite _item;

		public string key
		{
			get { return _key; }
			set { _key = value; }
		}

		public Sprite item
		{
			get { return _item; }
			set { _item = value; }
		}
	}

	[Serializable]
	public class StringSprite : TinyDictionary<string, Sprite, StringSpritePair>
	{
	}
}
