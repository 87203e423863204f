/*
 * Save record for one tank: a fresh id from GameSave, its tank index and capacity. Both CompareTo
 * overloads order by id alone; listIndex stays -1 until SetIndex, and the index property that
 * mirrors it is kept out of JSON.
 */
using System;
using Newtonsoft.Json;

public class TankData : IComparable<TankData>, IComparable<int>, ISaveObjectListObject {

	public TankData() {
	}

	public TankData(int tankIndex, int capacity) {
		id = GameSave.GetFreeTankID();
		this.tankIndex = tankIndex;
		this.capacity = capacity;
	}

	public int listIndex = -1;
	public int id = -1;
	public int tankIndex;
	public int capacity;

	[JsonIgnore]
	public int index {
		get { return listIndex; }
	}

	public void SetIndex(int index) {
		listIndex = index;
	}

	public int CompareTo(TankData to) {
		return id.CompareTo(to.id);
	}

	public int CompareTo(int to) {
		return id.CompareTo(to);
	}
}
