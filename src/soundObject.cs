using UnityEngine;

/// <summary>
/// Marks what kind of object the player can run into; Garbage gives its own message.
/// </summary>
public class soundObject : MonoBehaviour
{
    public enum objectType
    {
        Default,
        Garbage
    }

    public objectType type;
}
