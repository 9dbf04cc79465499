/*
 * Applies the global sound and music on/off settings to audio sources as they are played. The
 * static Play methods register a source in one of two dictionaries keyed by instance id, mute it
 * to match soundOn or musicOn, and then play it; MuteSound and MuteMusic later set mute on every
 * registered source. The toggles store the new state through UserManager, while Initialize sets
 * the flags without touching registered sources. When Instance is null the static methods do
 * nothing, and the toggles return false.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : Manager<SoundManager>
{
    /// <summary>
    /// Keyed by GetInstanceID, so registering the same source again is ignored.
    /// </summary>
    public Dictionary<int, AudioSource> dynamicSoundSource;
    public Dictionary<int, AudioSource> dynamicMusicSource;

    public bool soundOn = true;
    public bool musicOn = true;

    // DO NOT INCLUDE STATIC AUDIO SOURCES

    protected override void ManagerAwake()
    {
        dynamicSoundSource = new Dictionary<int, AudioSource>();
        dynamicMusicSource = new Dictionary<int, AudioSource>();
    }
    public static void PlaySound(AudioSource _audio)
    {
        if (Instance == null)
            return;

        Instance.AddSoundSource(_audio);
        _audio.Play();
    }
    public static void PlayOneShot(AudioSource _audio, AudioClip clip)
    {
        if (Instance == null)
            return;

        Instance.AddSoundSource(_audio);
        _audio.Play();
    }
    public static void PlayMusic(AudioSource _audio)
    {
        if (Instance == null)
            return;

        Instance.AddMusicSource(_audio);
        _audio.Play();
    }

    /// <summary>
    /// Leaves soundOn unchanged, so sources registered later are muted according to soundOn rather
    /// than this value.
    /// </summary>
    public static void MuteSound(bool mute)
    {
        if (Instance == null)
            return;

        foreach (AudioSource source in Instance.dynamicSoundSource.Values)
        {
            source.mute = mute;
        }
    }
    public static void MuteMusic(bool mute)
    {
        if (Instance == null)
            return;

        foreach (AudioSource source in Instance.dynamicMusicSource.Values)
        {
            source.mute = mute;
        }
    }
    /// <summary>
    /// Flips the flag and stores it, e.g. true becomes false and false is returned; sources already
    /// registered keep their mute state until MuteSound is called.
    /// </summary>
    public static bool toggleSound()
    {
        if (Instance == null)
            return false;

        Instance.soundOn = !Instance.soundOn;
        Manager<UserManager>.GetInstance().SetSound(Instance.soundOn);
        return Instance.soundOn;
    }
    public static bool toggleMusic()
    {
        if (Instance == null)
            return false;

        Instance.musicOn = !Instance.musicOn;
        Manager<UserManager>.GetInstance().SetMusic(Instance.musicOn);

        return Instance.musicOn;
    }
    /// <summary>
    /// A source that is already registered keeps its current mute state; a new source is muted when
    /// soundOn is false.
    /// </summary>
    public void AddSoundSource(AudioSource _source)
    {
        if (dynamicSoundSource.ContainsKey(_source.GetInstanceID()))
        {
            return;
        }
        else
        {
            _source.mute = !soundOn;
            dynamicSoundSource.Add(_source.GetInstanceID(), _source);
        }
    }

    public void AddMusicSource(AudioSource _source)
    {
        if (dynamicMusicSource.ContainsKey(_source.GetInstanceID()))
        {
            return;
        }
        else
        {
            _source.mute = !musicOn;
            dynamicMusicSource.Add(_source.GetInstanceID(), _source);
        }
    }

    public void Initialize(bool sound, bool music)
    {
        soundOn = sound;
        musicOn = music;
    }
}
