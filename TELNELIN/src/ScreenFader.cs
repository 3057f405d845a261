using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen overlay. FadeScreen is given the colour the fade starts from and the overlay goes to
/// that colour at the opposite opacity: given clear the screen darkens, given black it clears again.
/// The callback runs when the fade is done.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    private static ScreenFader m_instance;

    private Image m_overlay;

    public static void FadeScreen(Color color, float time, Action onFaded)
    {
        if (m_instance == null)
        {
            GameObject fader = new GameObject("ScreenFader");
            DontDestroyOnLoad(fader);
            fader.AddComponent<Canvas>();
            m_instance = fader.AddComponent<ScreenFader>();
            m_instance.m_overlay = fader.AddComponent<Image>();
            m_instance.m_overlay.color = Color.clear;
        }
        m_instance.StartCoroutine(m_instance.Fade(color, time, onFaded));
    }

    private IEnumerator Fade(Color target, float time, Action onFaded)
    {
        target.a = 1f - target.a;
        Color start = m_overlay.color;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            m_overlay.color = Color.Lerp(start, target, t / time);
            yield return null;
        }
        m_overlay.color = target;
        if (onFaded != null)
            onFaded();
    }
}
