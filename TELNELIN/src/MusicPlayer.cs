using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the looping background music (MusicClipAsset by name), fading out the old track first.
/// The music is muted while the application is out of focus unless overrideAudioFocusMute is set.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    private static MusicPlayer m_instance;

    public static bool overrideAudioFocusMute;

    private AudioSource m_source;
    private string m_currentMusic;

    public static MusicPlayer instance
    {
        get
        {
            if (!m_instance)
            {
                GameObject player = new GameObject("MusicPlayer");
                DontDestroyOnLoad(player);
                player.AddComponent<MusicPlayer>();
            }
            return m_instance;
        }
    }

    private void Awake()
    {
        if (!m_instance)
            m_instance = this;
        m_source = GetComponent<AudioSource>();
        if (!m_source)
            m_source = gameObject.AddComponent<AudioSource>();
        m_source.loop = true;
    }

    /// <summary>
    /// Fades the current music out over fadeTime seconds and starts musicName; the same music
    /// already playing is only started again when restart is set.
    /// </summary>
    public void SwitchMusic(string musicName, float fadeTime, bool restart)
    {
        if (musicName == m_currentMusic && m_source.isPlaying && !restart)
            return;
        StopAllCoroutines();
        StartCoroutine(Switch(musicName, fadeTime));
    }

    private IEnumerator Switch(string musicName, float fadeTime)
    {
        float startVolume = m_source.volume;
        for (float t = 0f; t < fadeTime && m_source.isPlaying; t += Time.deltaTime)
        {
            m_source.volume = Mathf.Lerp(startVolume, 0f, t / fadeTime);
            yield return null;
        }
        m_source.Stop();
        if (!string.IsNullOrEmpty(m_currentMusic))
            AssetManager.ReleaseAsset<MusicClipAsset>(m_currentMusic);
        m_currentMusic = musicName;

        MusicClipAsset music = AssetManager.GetObject<MusicClipAsset>(musicName);
        if (music == null || music.clip == null)
        {
            Debug.LogWarning("MusicPlayer::SwitchMusic - no music named " + musicName);
            yield break;
        }
        m_source.clip = music.clip;
        m_source.volume = music.volume;
        m_source.Play();
    }

    private void OnApplicationFocus(bool focused)
    {
        m_source.mute = !focused && !overrideAudioFocusMute;
    }
}
