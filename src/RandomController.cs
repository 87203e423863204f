/// <summary>
/// The game's random numbers, drawn from the engine's seedable Random. Upper bounds of the int
/// forms are exclusive, so GetInt(list.Count) is always a valid index.
/// </summary>
public static class RandomController
{
    public static float GetFloat(float max, float min)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static int GetInt(int max, int min)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static int GetInt(int max)
    {
        return UnityEngine.Random.Range(0, max);
    }
}
