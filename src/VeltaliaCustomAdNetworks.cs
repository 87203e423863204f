/*
 * Three networks that drive the base class's events without any SDK. TestAdNetwork reports every
 * cache and play as succeeding at once. RandomAdNetwork decides each outcome by a random draw set
 * through extra_params. SlowAdNetwork delays its results with coroutines. Each one initialises
 * successfully and has no events to connect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestAdNetwork : VeltaliaBaseAdNetwork {

	protected override void DoCache( string type, Dictionary<string,object> extra ) 
	{
		Event_AdCaching( extra );
		Event_AdCached( extra );
	}

	protected override void DoPlay( string type, Dictionary<string,object> extra ) 
	{
		// Playing, success and dismissed fire in that order within this call.
		Event_AdPlaying( extra );
		Event_AdSuccess( extra );
		Event_AdDismissed( extra );
	}


	protected override void ConnectEvents()
	{
	}
	
	protected override void DisconnectEvents()
	{
	}
	
	protected override bool Initialize( List<string> campaigns )
	{
		return true;
	}
};

public class RandomAdNetwork : VeltaliaBaseAdNetwork {



	/// <summary>
	/// Cached when a draw from 0 to cache_random is at most 1. With the default 0 that always
	/// holds; with 4 the chance is about one in four.
	/// </summary>
	protected override void DoCache( string type, Dictionary<string,object> extra ) 
	{
		Event_AdCaching( extra );
		
		float cache_random = 0.00f;
		
		if( extra_params.ContainsKey("cache_random") )
		{

			// A boxed float is used directly. Anything else fails the unboxing cast and is parsed
			// as invariant-culture text, and a non-string or unparsable value falls back to 0.
			try {
				cache_random = (float)extra_params["cache_random"];
			} catch {
				if( !float.TryParse(extra_params["cache_random"] as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out cache_random ) )
				{
					cache_random = 0.0f;
				}
				
			}
		}

		if( UnityEngine.Random.Range( 0.00f, cache_random ) <= 1.00f )
		{
			Event_AdCached( extra );
		}else
		{
			Event_AdNotCached( extra );
		}
	}
	
	/// <summary>
	/// Same draw as DoCache, using play_random: at most 1 gives success then dismissed, otherwise
	/// failed.
	/// </summary>
	protected override void DoPlay( string type, Dictionary<string,object> extra ) 
	{
		Event_AdPlaying( extra );
		
		float random = 0.00f;
		
		if( extra_params.ContainsKey("play_random") )
		{

			try {
				random = (float)extra_params["play_random"];
			} catch {
				
				if( !float.TryParse(extra_params["play_random"] as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out random ) )
				{
					random = 0.00f;
				}
				
			}
			
		}
		
		if( UnityEngine.Random.Range( 0.00f, random ) <= 1.00f )
		{
			Event_AdSuccess( extra );
			Event_AdDismissed( extra );
		}else
		{
			Event_AdFailed( extra );
		}
	}


	protected override void ConnectEvents()
	{
	}
	
	protected override void DisconnectEvents()
	{
	}
	
	protected override bool Initialize( List<string> campaigns )
	{
		return true;
	}
	
};


public class SlowAdNetwork : VeltaliaBaseAdNetwork {

	protected override void DoCache( string type, Dictionary<string,object> extra ) 
	{
		Event_AdCaching( extra );	
		StartCoroutine( waitfor( Event_AdCached, extra ) );
	}
	
	protected override void DoPlay( string type, Dictionary<string,object> extra ) 
	{
		Event_AdPlaying( extra );
		StartCoroutine( waitfor( Event_AdSuccess, extra ) );
		StartCoroutine( waitfor( Event_AdDismissed, extra ) );
	}


	/// <summary>
	/// Copies extra before waiting, so the delayed event carries the values from when caching or
	/// play began. time_to_succeed is read only as an invariant-culture seconds string; a missing
	/// or unusable value gives 0.
	/// </summary>
	IEnumerator waitfor( Action<Dictionary<string,object>> do_this, Dictionary<string,object> extra)
	{
		Dictionary<string,object> event_copy = new Dictionary<string, object>(extra);

		float time_to_succeed = 0.00f;
		
		if(extra_params.ContainsKey("time_to_succeed"))
		{
			if( !float.TryParse(extra_params["time_to_succeed"] as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out time_to_succeed ) )
			{
				time_to_succeed = 0.00f;
			}
		}
		
		yield return new WaitForSeconds( time_to_succeed );
		do_this( event_copy );
	}
	
	protected override void ConnectEvents()
	{
	}
	
	protected override void DisconnectEvents()
	{
	}

	
	protected override bool Initialize( List<string> campaigns )
	{
		return true;
	}
	
};
