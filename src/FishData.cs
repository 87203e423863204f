/*
 * Save record for one fish: its body and fin types, its tank, age and birth timing, health and
 * damage counters, and the body and fin pairs of two parents and four grandparents. The full
 * constructor takes a new id from GameSave and stamps lastTimeChecked with the whole seconds of
 * GameSave.TimeSinceStart. Both CompareTo overloads order by id alone, so records can be sorted or
 * matched against an int id.
 */
using System;
using Newtonsoft.Json;

public class FishData : IComparable<FishData>, IComparable<int>, ISaveObjectListObject {

	public FishData() {
	}

	/// <summary>
	/// Every ancestor slot gets the fish's own body and fin types, so a fish made this way has a
	/// uniform lineage; it starts at GameSettings.maxHealth, food 90 and zeroed age counters.
	/// </summary>
	public FishData(int bodyType, int finType, int tankIndex) {
		id = GameSave.GetFreeFishID();
		this.bodyType = bodyType;
		this.finType = finType;
		this.tankIndex = tankIndex;
		agesChecked = 0;
		age = 0;
		ageToBirth = 0;
		lastTimeChecked = (int)GameSave.TimeSinceStart.TotalSeconds;
		secondsAccumulated = 0;
		health = GameSettings.maxHealth;
		infested = 0;
		food = 90;

		parent1.bodyType = bodyType;
		parent1.finType = finType;
		parent2.bodyType = bodyType;
		parent2.finType = finType;
		grandparent1.bodyType = bodyType;
		grandparent1.finType = finType;
		grandparent2.bodyType = bodyType;
		grandparent2.finType = finType;
		grandparent3.bodyType = bodyType;
		grandparent3.finType = finType;
		grandparent4.bodyType = bodyType;
		grandparent4.finType = finType;
	}
	public struct AncestorData {
		public int bodyType;
		public int finType;
	}
	public struct BabyData {
		public int bodyType;
		public int finType;

		public AncestorData parent1;
		public AncestorData parent2;
		public AncestorData grandparent1;
		public AncestorData grandparent2;
		public AncestorData grandparent3;
		public AncestorData grandparent4;
	}
	/// <summary>
	/// Kept out of JSON, so after loading this stays null until something assigns it again.
	/// </summary>
	[JsonIgnore]
	public Fish view;

	/// <summary>
	/// Stays -1 until SetIndex stores a list position, which the index property then reads back.
	/// </summary>
	public int listIndex = -1;
	public int id = -1;
	//player chosen values
	public int bodyType;
	public int finType;
	public int tankIndex;
	//events
	public int agesChecked;
	public int age;
	public int ageToBirth;
	public BabyData babyData;
	public int lastTimeChecked;
	public int secondsAccumulated;
	//health
	public int health;
	public int infested;
	public int food;

	public int environmentDamage;
	public int ickDamage;
	public int fungalDamage;
	public int starvationDamage;
	public int overfedDamage;

	public AncestorData parent1;
	public AncestorData parent2;
	public AncestorData grandparent1;
	public AncestorData grandparent2;
	public AncestorData grandparent3;
	public AncestorData grandparent4;

	[JsonIgnore]
	public int index {
		get { return listIndex; }
	}

	public void SetIndex(int index) {
		listIndex = index;
	}

	public int CompareTo(FishData to) {
		return id.CompareTo(to.id);
	}

	public int CompareTo(int to) {
		return id.CompareTo(to);
	}
}
