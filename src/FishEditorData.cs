/*
 * Stores per-fish fin placement as an editor asset. Each fish holds named fins, each fin holds
 * frames, and each frame holds a top, bottom and side transform (position, rotation, scale). The
 * lookups by name use List.Find, which returns the first match or null. EnsureFinsAreUpToDate
 * brings a fish's fin list in line with a given list of names, adding defaults and dropping
 * extras.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu( fileName = "FishEditorData", menuName = "FishTycoon/FishEditorData", order = 2 )]
public class FishEditorData : ScriptableObject 
{
	public List<FishEditorFish> Fish;

	public FishEditorFish GetFish( string name )
	{
		return Fish.Find( x => x.Name == name );
	}

	List<string> ExtractFishNamesFromFolderNames( string[] folderNames )
	{
		List<string> fishNames = new List<string>();
		
		foreach( var name in folderNames )
		{
			// Takes the second underscore-separated part, so "03_Goldfish_a" gives "Goldfish". A
			// name with no underscore is logged and skipped.
			string[] nameSplit = name.Split( '_' );
			
			if( nameSplit.Length < 2 )
			{
				Debug.LogError("Malformed folder name: " + name);
				continue;
			}
			
			fishNames.Add( nameSplit[1] );
		}
		
		return fishNames;
	}
}


// Knowledge about each fish: 
// What fins does the Fish have?
// How do they look in each frame?
[Serializable]
public class FishEditorFish
{
	public string Name;
	public List<FishEditorFin> Fins;

	public static FishEditorFish CreateDefault( string fishName, List<string> allFishNames )
	{
		// Adds one default fin for every name in the passed list.
		FishEditorFish fish = new FishEditorFish();
		fish.Name = fishName;
		fish.Fins = new List<FishEditorFin>();

		foreach( string finName in allFishNames )
		{
			fish.Fins.Add( FishEditorFin.CreateDefault( finName ) );
		}
		
		return fish;
	}

	public void EnsureFinsAreUpToDate( List<string> allFinNames )
	{
		// This list starts with every fin the fish has. Names that are also found in allFinNames
		// are removed from it, so what is left are fins to delete.
		List<string> fishFinNames = new List<string>();
		
		foreach( var fin in Fins )
		{
			fishFinNames.Add( fin.Name );
		}

		// For example, fins {A, B} with allFinNames {B, C}: C is added as a default fin, B is
		// kept, and A is removed.
		foreach( var finName in allFinNames )
		{
			FishEditorFin matchingFin = GetFin (finName);

			if( matchingFin == null )
			{
				Fins.Add(  FishEditorFin.CreateDefault( finName )  );
			} else
			{
				fishFinNames.Remove( finName );
			}
		}

		if( fishFinNames.Count > 0 )
		{
			foreach( string finName in fishFinNames )
			{
				Fins.RemoveAll( x => x.Name == finName );
			}
		}
	}

	public FishEditorFin GetFin( string name )
	{
		return Fins.Find( x => x.Name == name );
	}
}


[Serializable]
public class FishEditorFin
{
	public string Name;
	public List<FishEditorFinFrame> Frames;

	public static FishEditorFin CreateDefault( string finName )
	{
		FishEditorFin fin = new FishEditorFin();
		fin.Name = finName;
		fin.Frames = new List<FishEditorFinFrame>();

		// Eight frames per fin. FishPrefabs.GetFinFrame checks frame numbers against Frames.Count.
		for( int i = 0; i < 8; ++i )
		{
			fin.Frames.Add( FishEditorFinFrame.CreateDefault() );
		}

		return fin;
	}
}


[Serializable]
public class FishEditorFinFrame
{
	public FishEditorFinFrameInfo TopFin;
	public FishEditorFinFrameInfo BottomFin;
	public FishEditorFinFrameInfo SideFin;

	public static FishEditorFinFrame CreateDefault()
	{
		FishEditorFinFrame frame = new FishEditorFinFrame();
		frame.TopFin = FishEditorFinFrameInfo.CreateDefault();
		frame.BottomFin = FishEditorFinFrameInfo.CreateDefault();
		frame.SideFin = FishEditorFinFrameInfo.CreateDefault();
		return frame;
	}
}


[Serializable]
public class FishEditorFinFrameInfo
{
	public Vector3 Position;
	public Vector3 Rotation;
	public Vector3 Scale;

	public static FishEditorFinFrameInfo CreateDefault()
	{
		// The default is an identity placement: no offset, no rotation, unit scale.
		FishEditorFinFrameInfo frameInfo = new FishEditorFinFrameInfo();
		frameInfo.Position = Vector3.zero;
		frameInfo.Rotation = Vector3.zero;
		frameInfo.Scale = Vector3.one;
		return frameInfo;
	}
}
