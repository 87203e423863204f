/*
 * Save record for an object placed in a tank, holding its placement time, lifetime in seconds,
 * position and a scale that defaults to one.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable()]
public class TankItemSave : SaveObjectDictionaryValue<string> {
	/// <summary>
	/// Each new instance draws its id from GameSave.GetFreeTankItemID.
	/// </summary>
	public TankItemSave() {
		id = GameSave.GetFreeTankItemID();
	}

	public int tankIndex = 0;

	public DateTime timePlacedInTank;
	public int secondsToLive;

	public Vector3 position;
	public Vector3 scale = Vector3.one;

	public virtual string objectType { get; set; }

	public override string ToJson() {
		return JsonConvert.SerializeObject(this);
	}

	/// <summary>
	/// Logs an error and returns null when the JSON deserializes to null, as the literal text null
	/// does.
	/// </summary>
	public static TankItemSave CreateFromJson(string json) {
		TankItemSave o = JsonConvert.DeserializeObject<TankItemSave>(json);
		if (o == null) {
			DebugTool.LogError("Couldn't create interactive object save.");
			return null;
		}
		return o;
	}
}
