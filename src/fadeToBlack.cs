/*
 * Fades the image from clear to black once FadeIn is called. Other scripts reach it through
 * screenFader, which Awake sets. Alpha rises by Time.deltaTime / fadeTime each frame, so a 2 s
 * fade at 0.02 s frames takes 100 frames.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen image that fades from clear to black.
/// </summary>
public class fadeToBlack : MonoBehaviour
{
    public static fadeToBlack screenFader;
    public Image image;
    public float fadeTime = 2f;

    void Awake()
    {
        screenFader = this;
    }

    public void FadeIn()
    {
        StartCoroutine(fade());
    }

    IEnumerator fade()
    {
        float alpha = 0f;
        image.color = Color.clear;
        while (alpha < 1f)
        {
            yield return null;
            alpha = Mathf.MoveTowards(alpha, 1f, Time.deltaTime / fadeTime);
            image.color = new Color(0f, 0f, 0f, alpha);
        }
    }
}
