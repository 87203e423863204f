using System.Collections.Generic;

using UnityEngine;

/*
 * Example:
 * 		[SerializeField]
 * 		private TinyDictionary.PlatformGameObject m_platformObjects;
 */

namespace TinyDictionary
{
	[System.Serializable]
	public class PlatformGameObjectPair: IPair<PlatformEnumFlags, GameObject>
	{
		#region STORAGE
		[SerializeField]
		[EnumFlag]
		private PlatformEnumFlags	_key;
		[SerializeField]
		private GameObject	_item;
		#endregion

		#region INTERFACE
		public PlatformEnumFlags key
		{
			get
			{
				return this._key;
			}
			set
			{
				this._key = value;
			}
		}

		public GameObject item
		{
			get
			{
				return this._item;
			}
			set
			{
				this._item = value;
			}
		}
		#endregion
	}

	[System.Serializable]
	public class PlatformGameObject: TinyDictionary<PlatformEnumFlags, GameObject, PlatformGameObjectPair>
	{
		public PlatformGameObject()
		{
		}

		public PlatformGameObject( PlatformGameObject instance ) : base( instance )
		{
		}

		public GameObject GetForPlatform( PlatformEnumFlags plat, GameObject defaultObject = null )
		{
			List<PlatformEnumFlags>	keys = this.Keys();
			for( int i = 0; i < keys.Count; ++i )
			{
				if( ( keys[i] & plat ) != 0 )
				{
					return this[keys[i]];
				}
			}

			return defaultObject;
		}

		public static PlatformEnumFlags GetCurrentPlatform()
		{
			#if UNITY_STANDALONE_WIN
				return PlatformEnumFlags.Windows;
			#elif UNITY_STANDALONE_OSX
				return PlatformEnumFlags.Mac;
			#elif UNITY_STANDALONE_LINUX
				return PlatformEnumFlags.Linux;
			#elif UNITY_IOS
				return PlatformEnumFlags.iOS;
			#elif UNITY_ANDROID
				return PlatformEnumFlags.Android;
			#elif UNITY_WSA
				return PlatformEnumFlags.WSA;
			#elif UNITY_WEBGL
				return PlatformEnumFlags.WebGL;
			#else
				return PlatformEnumFlags.UNKNOWN;
			#endif
		}
	}
}
