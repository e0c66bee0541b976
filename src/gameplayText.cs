/*
 * Shows a message and fades its alpha from 0 to 1 over fadeTime seconds, or clears it. Other
 * scripts reach it through textManager, which Awake sets. fade holds the running coroutine, so a
 * new message or textDisappear stops the old fade first, and two fades never change the alpha at
 * once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message on the screen: fades in a message, or hides it.
/// </summary>
public class gameplayText : MonoBehaviour
{
    public static gameplayText textManager;
    public Text text;
    public float fadeTime = 1f;
    private Coroutine fade;

    void Awake()
    {
        textManager = this;
    }

    public void fadeInText(string message)
    {
        if (fade != null)
        {
            StopCoroutine(fade);
        }
        text.text = message;
        fade = StartCoroutine(fadeIn());
    }

    public void textDisappear()
    {
        if (fade != null)
        {
            StopCoroutine(fade);
            fade = null;
        }
        text.text = string.Empty;
        setAlpha(0f);
    }

    IEnumerator fadeIn()
    {
        float alpha = 0f;
        setAlpha(alpha);
        while (alpha < 1f)
        {
            yield return null;
            alpha = Mathf.MoveTowards(alpha, 1f, Time.deltaTime / fadeTime);
            setAlpha(alpha);
        }
        // Clearing fade when the fade finishes means a later call does not try to stop a coroutine
        // that has already ended.
        fade = null;
    }

    private void setAlpha(float alpha)
    {
        Color c = text.color;
        c.a = alpha;
        text.color = c;
    }
}
