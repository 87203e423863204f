/*
 * Serializable settings for one LightPattern program: pattern, step delay, repeat count.
 */
using UnityEngine;

[System.Serializable]
public class LightPatternProgram
{
    public LightPattern.LightPatternType PatternType;
    public float TimeStep;
    public int NumCycles;
}
