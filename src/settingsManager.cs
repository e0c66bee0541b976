using UnityEngine;

/// <summary>
/// The game's settings and the death count, shared by every script.
/// </summary>
public class settingsManager : MonoBehaviour
{
    public static int deathCount;
    public static bool burpingEnabled = true;
    public static bool pukingEnabled = true;
}
