/*
 * Extension methods convert GameScenes values to their upper-case names and back. ToStringName
 * gives "unknown" for any value outside the five listed members. ToGameScenes logs an error and
 * falls back to GameScenes.NONE for any other string, so a round trip is exact only for those
 * five.
 */
using UnityEngine;

public static class EnumConvert
{
	public static string ToStringName(this GameScenes e)
	{
		switch(e)
		{
		case GameScenes.LOADING:
			return "LOADING";
		case GameScenes.MENU:
			return "MENU";
		case GameScenes.NONE:
			return "NONE";
		case GameScenes.MAP:
			return "MAP";
		case GameScenes.GAME:
			return "GAME";
		default:
			return "unknown";
		}
	}
	public static GameScenes ToGameScenes(this string e)
	{
		switch(e)
		{
		case "LOADING":
			return GameScenes.LOADING;
		case "MENU":
			return GameScenes.MENU;
		case "NONE":
			return GameScenes.NONE;
		case "MAP":
			return GameScenes.MAP;
		case "GAME":
			return GameScenes.GAME;
		default:
			DebugTool.LogError("Couldn't parse for game scenes!\n" + e);
			return GameScenes.NONE;
		}
	}
}
