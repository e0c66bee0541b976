using UnityEngine;

/// <summary>
/// The sound master: plays the scene's named clips as one-shot sounds in the level.
/// </summary>
public class soundEngine : MonoBehaviour
{
    public static soundEngine soundMaster;
    public AudioClip[] clips;

    void Awake()
    {
        soundMaster = this;
    }

    /// <summary>
    /// Plays the clip of that name at the position, as a child of parent when one is given so that
    /// it follows it; the sound's object is removed when the clip ends.
    /// </summary>
    public void playClipAt(Vector3 position, Transform parent, string clipName)
    {
        AudioClip clip = null;
        foreach (AudioClip c in clips)
        {
            if (c.name == clipName)
            {
                clip = c;
            }
        }

        GameObject sound = new GameObject(clipName);
        sound.transform.position = position;
        if (parent)
        {
            sound.transform.SetParent(parent);
        }
        AudioSource source = sound.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        Destroy(sound, clip.length);
    }
}
