/*
 * Holds the mascot's current state and the time that state began.
 */
using UnityEngine;
using System;

public class MascotData
{
	public MascotState State;
	public DateTime StateStartTime;
}
