/*
 * Plays one looping background track and a fixed pool of sound-effect slots on this object, all
 * created as AudioSource components in Awake. PlayMusic chooses the track from the loaded scene
 * and is called again after every level load. PlaySound takes a free slot, can stop earlier sounds
 * with the same tag, and can fade the music down. A timer coroutine frees the slot after the clip
 * length and fades the music back up. Volumes come from the player settings, and the Apply methods
 * push changed settings to sources that are already playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 오디오 매니져.
// 배경 음악과 이팩음을 출력한다.


public class CAudioMgr : CSingleton<CAudioMgr>
{
    /// <summary>
    /// Values from Lobby onward map to MusicClip slots: Lobby uses MusicClip[0] and Game uses
    /// MusicClip[1], so None has no clip.
    /// </summary>
    public enum MusicType
    {
        None,
        Lobby,
        Game,

        //-----
        MaxMusic
    }

    /// <summary>
    /// One effect slot; isPlaying marks it busy until its timer coroutine clears it, not by asking
    /// the AudioSource.
    /// </summary>
    class CAudioSource
    {
        public AudioSource src;
        public bool isPlaying;
        public string tag;
    }

    enum Fade
    {
        In,
        Out
    }

    AudioSource _music;
    public AudioClip[] MusicClip;
    /// <summary>
    /// Counts how many muting sounds are active, so that overlapping sounds fade the music only
    /// once.
    /// </summary>
    int _muteCount = 0;
    /// <summary>
    /// Read once in Awake; changing it later does not resize the pool.
    /// </summary>
    public int SoundSize = 20;

    MusicType _type = MusicType.None;
    List<CAudioSource> _sound = new List<CAudioSource>();
    

    public int GameLevelIndex = 4;


    protected override void Awake()
    {
        base.Awake();

        // 음악 초기화
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
        _music.playOnAwake = false;

        // 효과음 초기화
        for (int i = 0; i < SoundSize; ++i)
        {
            CAudioSource a = new CAudioSource();
            a.src = gameObject.AddComponent<AudioSource>();
            a.src.playOnAwake = false;
            a.isPlaying = false;
            a.tag = string.Empty;
            _sound.Add(a);
        }
        _type = MusicType.None;
    }

    void Start()
    {
    }

    void OnLevelWasLoaded(int level)
    {
        PlayMusic();
    }

    // 지금 씬의 뮤직 연주
    public void PlayMusic()
    {
        if (Application.loadedLevelName.Equals("GameScene"))
        {
            playMusic(MusicType.Game);
            return;
        }

        // Outside GameScene, the lobby track is left running if it is already selected, so it does
        // not restart on each scene change.
        if (_type != MusicType.Lobby)
        {
            _music.Stop();
            playMusic(MusicType.Lobby);
            return;
        }
    }

    // 뮤직 플레이와 볼륨 셋팅 코드 요청.
    void playMusic(MusicType type)
    {
        _type = type;
        // Subtracting one skips None; calling this with None would index -1.
        _music.clip = MusicClip[(int)type - 1];
        _music.volume = CMonoSingleton<CPlayerSetting>.Instance.UserData.MusicVolume;
        _music.Play();
    }

    IEnumerator FadeMusic(AudioSource src, float duration, Fade fadeType)
    {
        float start = (fadeType == Fade.Out) ? CMonoSingleton<CPlayerSetting>.Instance.UserData.MusicVolume : 0f;
        float end = (fadeType == Fade.Out) ? 0f : CMonoSingleton<CPlayerSetting>.Instance.UserData.MusicVolume;
        float startTime = Time.time;

        // The counter changes before the loop, so a later fade sees it at once. Example: sound A
        // mutes (1, fades out), sound B mutes (2, no change), A ends (1, no change), B ends (0,
        // fades back in).
        if (fadeType == Fade.Out)
            ++_muteCount;
        else if (fadeType == Fade.In)
            --_muteCount;

        while (Time.time <= startTime + duration)
        {
            // Each frame checks the counter again, so a fade stops changing the volume as soon as
            // another fade changes the count.
            if ((fadeType == Fade.Out && _muteCount == 1) ||
                (fadeType == Fade.In && _muteCount == 0))
            {
                var percent = (Time.time - startTime) / duration;
                src.volume = Mathf.Lerp(start, end, percent);
            }

            yield return null;
        }
    }

    // 효과음 컨트롤
    // 
    // 지원되는 기능
    // 1. 같은 태그의 이펙트음을 중복 방지
    public void PlaySound(AudioClip clip, string tag = "", bool stopSameTag = false, bool muteMusic = false, bool isLoop = false)
    {
        // An empty tag never stops anything, even with stopSameTag set.
        if (stopSameTag == true && 0 < tag.Length)
        {
            foreach (var a in _sound)
            {
                if (string.IsNullOrEmpty(a.tag)) continue;

                // Stopping the source leaves isPlaying set, so that slot stays busy until its own
                // timer ends.
                if (a.tag.CompareTo(tag) == 0 && a.isPlaying == true)
                {
                    a.src.Stop();
                }
            }
        }

        // The first free slot is used. If all SoundSize slots are busy, the sound is dropped
        // without notice, and the music is left as it is.
        foreach (var a in _sound)
        {
            if (a.isPlaying == true) continue;

            if (muteMusic == true)
                StartCoroutine(FadeMusic(_music.audio, 0.2f, Fade.Out));

            a.tag = tag;
            a.src.clip = clip;
            a.isPlaying = true;
            a.src.loop = isLoop;

            if (isLoop == true)
                a.src.Play();
            else
                a.src.PlayOneShot(clip, CMonoSingleton<CPlayerSetting>.Instance.UserData.SoundVolume);

            StartCoroutine( jobPlayAudio(a, clip.length, muteMusic) );

            break;
        }
    }

    IEnumerator jobPlayAudio(CAudioSource a, float duration, bool muteMusic)
    {
        // The extra 0.1 s gives a margin after the clip length before the slot is reused and the
        // music fades back in over 1 s.
        yield return new WaitForSeconds( duration + 0.1f);
        
        a.isPlaying = false;

        if (muteMusic == true)
            StartCoroutine(FadeMusic(_music.audio, 1f, Fade.In));

        yield return null;
    }

    // 볼륨 조절기능
    // MusicVolume
    public void ApplyMusicVolume()
    {
        if (_music)
        {
            _music.volume = CMonoSingleton<CPlayerSetting>.Instance.UserData.MusicVolume;
        }
    }

    // SoundVolume
    public void ApplySoundVolume()
    {
        foreach (CAudioSource a in _sound)
        {
            if (a.isPlaying == true)
            {
                a.src.volume = CMonoSingleton<CPlayerSetting>.Instance.UserData.SoundVolume;
            }
        }
    }
}
