using System;
using System.Collections.Generic;

using UnityEngine;

namespace TinyDictionary
{
	/// <summary>
	/// A small dictionary the inspector can edit: a serialized list of key/item pairs, looked up in
	/// order. Subclasses fix the three types, since the inspector cannot show open generics.
	/// </summary>
	[Serializable]
	public class TinyDictionary<TKey, TValue, TPair> where TPair : IPair<TKey, TValue>, new()
	{
		[SerializeField]
		private List<TPair> _pairs = new List<TPair>();

		public TinyDictionary()
		{
		}

		public TinyDictionary( TinyDictionary<TKey, TValue, TPair> instance )
		{
			foreach( TPair pair in instance._pairs )
			{
				TPair copy = new TPair();
				copy.key = pair.key;
				copy.item = pair.item;
				this._pairs.Add( copy );
			}
		}

		public List<TKey> Keys()
		{
			List<TKey> keys = new List<TKey>();
			foreach( TPair pair in this._pairs )
			{
				keys.Add( pair.key );
			}
			return keys;
		}

		public bool ContainsKey( TKey key )
		{
			return this._pairs.Exists( pair => EqualityComparer<TKey>.Default.Equals( pair.key, key ) );
		}

		public TValue this[TKey key]
		{
			get
			{
				TPair found = this._pairs.Find( pair => EqualityComparer<TKey>.Default.Equals( pair.key, key ) );
				if( found == null )
				{
					throw new KeyNotFoundException( key.ToString() );
				}
				return found.item;
			}
		}
	}
}
