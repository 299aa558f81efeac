/*
 * Controls music, bird ambience and effect sources, storing each on/off flag in PrefsManager as 0
 * for enabled and 1 for disabled. LoadGameData restores both flags, starts the birds and fills a
 * name-to-clip table from audioClipArray. It then starts a coroutine that alternates MainMusic and
 * MainMusic2, with a pause between tracks and fades. PlaySingle plays on an idle effect source,
 * and when all are busy it replaces one chosen by AudioNames priority.
 */
using SaveManagerNamespace;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour, IStartManager
{
    public AudioSource musicSource;
    public AudioSource birdsSource;
    public AudioSource[] gameSounds;
    public List<AudioClip> audioClipArray;
    public float PauseBetweenMusic = 15;

    /// <summary>
    /// Filled by LoadGameData; Dictionary.Add throws if two clips in audioClipArray share a name.
    /// </summary>
    private Dictionary<string, AudioClip> AudioClips = new Dictionary<string, AudioClip>();

    private static SoundManager instance = null;
    private bool _playSoundEfx;
    private bool _playSoundMusic;
    private bool _playSound;

    private const int ENABLED = 0;
    private const int DISABLED = 1;
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
            }
            return instance;
        }
    }

    public bool IsPlaySoundEfx
    {
        get
        {
            return _playSoundEfx;
        }
        set
        {
            // Without birdsSource the setter changes nothing, not even the stored flag.
            if (birdsSource != null)
            {
                _playSoundEfx = value;
                foreach (AudioSource s in gameSounds)
                {
                    s.mute = !_playSoundEfx;
                }
                birdsSource.mute = !_playSoundEfx;
                PrefsManager.SetObj(PrefsTypes.PlaySoundEfx, _playSoundEfx ? ENABLED : DISABLED);
            }
        }
    }

    public bool IsPlaySoundMusic
    {
        get
        {
            return _playSoundMusic;
        }
        set
        {
            if (musicSource != null)
            {
                // Disabling the AudioSource also stops playback. Turning music on restarts it only
                // when it was off or not playing, fading from volume 0 to 1 over 3 seconds.
                musicSource.enabled = value;
                if (value)
                {
                    if (value != _playSoundMusic || !musicSource.isPlaying)
                    {
                        musicSource.volume = 0;
                        musicSource.Play();
                        StartCoroutine(MusicFade(0, 3, 1));
                    }
                }
                _playSoundMusic = value;
                PrefsManager.SetObj(PrefsTypes.PlaySoundMusic, _playSoundMusic ? ENABLED : DISABLED);
            }
        }
    }
    public bool IsPlaySound
    {
        get
        {
            return _playSound;
        }
        set
        {
            _playSound = value;
            // Sets both sub-flags, and through them the sources and prefs, to the same value.
            IsPlaySoundEfx = _playSound;
            IsPlaySoundMusic = _playSound;
        }
    }

    public void PlaySingle(string clip)
    {
        if (AudioClips.ContainsKey(clip))
        {
            PlaySingle(AudioClips[clip]);
        }
    }

    public void PlaySingle(AudioClip clip)
    {
        // First pass: the first idle source in gameSounds plays the clip.
        AudioSource source = new AudioSource();
        foreach (var s in gameSounds)
        {
            if (s.isPlaying == false)
            {
                source = s;
                source.clip = clip;
                source.PlayOneShot(clip);
                return;
            }
        }
        var newPriority = AudioNames.GetAudioPriority(clip.name);
        var maxPriority = newPriority;
        // With every source busy, a clip of priority 0 is never played.
        if (newPriority == 0)
        {
            return;
        }
        // A busy source whose clip has equal priority is replaced at once. Otherwise the loop
        // tracks the source with the lowest priority below the new one. Example: new priority 3,
        // busy priorities 5, 2, 4: the limit drops from 3 to 2 at the second source, which is then
        // replaced.
        foreach (var s in gameSounds)
        {
            if (newPriority == AudioNames.GetAudioPriority(s.clip.name))
            {
                source = s;
                source.clip = clip;
                source.PlayOneShot(clip);
                return;
            }

            if (maxPriority > AudioNames.GetAudioPriority(s.clip.name))
            {
                source = s;
                maxPriority = AudioNames.GetAudioPriority(s.clip.name);
            }
        }
        // Only true when a lower-priority source was found; otherwise the clip is dropped.
        if (maxPriority < newPriority)
        {
            source.clip = clip;
            source.PlayOneShot(clip);
        }

        return;

    }


    public void LoadGameData()
    {
        int playEfx = (int)PrefsManager.GetObj(PrefsTypes.PlaySoundEfx);
        int playMusic = (int)PrefsManager.GetObj(PrefsTypes.PlaySoundMusic);
        IsPlaySoundEfx = playEfx == ENABLED ? true : false;
        IsPlaySoundMusic = playMusic == ENABLED ? true : false;
        // Assigned to the field directly, so the master flag is true when either sub-flag is on
        // without resetting either one.
        _playSound = IsPlaySoundEfx || IsPlaySoundMusic;
        birdsSource.Play();

        AudioClips = new Dictionary<string, AudioClip>();
        if (audioClipArray != null)
        {
            foreach (var item in audioClipArray)
            {
                AudioClips.Add(item.name, item);
            }
        }

        StartCoroutine(ChangeMusic());
    }

    /// <summary>
    /// Waits until the current track ends, then waits PauseBetweenMusic seconds. While music is off
    /// it loops back without changing the clip. Both clip names must exist in AudioClips, and
    /// musicSource needs a clip.
    /// </summary>
    IEnumerator ChangeMusic()
    {
        musicSource.loop = false;
        while (true)
        {
            while (musicSource.isPlaying)
            {
                yield return null;
            }
            yield return new WaitForSeconds(PauseBetweenMusic);
            if (!IsPlaySoundMusic)
                continue;
            if (musicSource.clip.name == "MainMusic")
            {
                musicSource.clip = AudioClips["MainMusic2"];
            }
            else
            {
                musicSource.clip = AudioClips["MainMusic"];
            }
            musicSource.Play();
            StartCoroutine(MusicFade(0, 3, 1));
            // The second fade starts 3 seconds before the clip ends and takes it to silence.
            StartCoroutine(MusicFade(musicSource.clip.length - 3, 3, 0));

            yield return new WaitForSeconds(musicSource.clip.length);
        }
    }

    /// <summary>
    /// x advances by deltaTime divided by the duration. For duration 3 at 60 frames per second, it
    /// steps about 0.0056 per frame and ends after roughly 180 frames. The loop stops once x passes
    /// 1, so the last volume set may be just short of targetVol.
    /// </summary>
    IEnumerator MusicFade(float pause, float duration, float targetVol)
    {
        if (pause > 0)
        {
            yield return new WaitForSeconds(pause);
        }

        float SecondsToFade = duration;
        float startVol = musicSource.volume;
        float rate = 1.0f / SecondsToFade;

        for (float x = 0; x <= 1.0f; x += Time.deltaTime * rate)
        {
            musicSource.volume = Mathf.Lerp(startVol, targetVol, x);
            yield return null;
        }

    }

    [ContextMenu("Update Audio List")]
    public void LoadAudioClips()
    {
    }
}
