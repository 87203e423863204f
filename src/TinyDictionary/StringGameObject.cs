/*
 * Concrete string-to-GameObject TinyDictionary for Unity serialization. StringGameObjectPair keeps
 * each key and GameObject in private SerializeField fields behind the key and item properties, and
 * StringGameObject adds a constructor that passes another instance to the base.
 */
using UnityEngine;
using System;

namespace TinyDictionary {
	[Serializable()]
	public class StringGameObjectPair : IPair<string, GameObject> {
		[SerializeField]
		private string _key;
		[SerializeField]
		private GameObject _item;

		public StringGameObjectPair() {}

		public string key {
			get { return _key; }
			set { _key = value; }			
		}

		public GameObject item {
			get { return _item; }
			set { _item = value; }
		}
	}

	[Serializable()]
	public class StringGameObject : TinyDictionary<string, GameObject, StringGameObjectPair> {
		public StringGameObject() {}
		public StringGameObject(StringGameObject instance) : base(instance) {}
	}
}
