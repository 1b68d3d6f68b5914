/*
 * Plays music and sound clips from Resources, each on its own AudioSource added to this object and
 * tracked in _audios. Play reuses or creates an entry, and starting music drops every other music
 * clip. Update advances each entry's played time and re-applies the music and sound switches from
 * Persistence every frame. It also removes finished non-looping entries, destroying their source
 * before running their callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理：背景音乐和音效，按设置中的音乐、音效开关静音
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager _current;

    /// <summary>
    /// Creates a persistent AudioManager object on first use; OnDestroy clears it, so the next
    /// access makes a new one.
    /// </summary>
    public static AudioManager Current
    {
        get
        {
            if (_current == null)
            {
                var go = new GameObject("AudioManager");
                _current = go.AddComponent<AudioManager>();
                DontDestroyOnLoad(go);
            }
            return _current;
        }
    }

    private class AudioItem
    {
        public string Name;
        public AudioClip Clip;
        public bool IsMusic;
        public bool Loop;
        public float Volume;
        public float Played;
        /// <summary>
        /// True while paused by StopAudio; Update skips such items, so paused clips never finish.
        /// </summary>
        public bool Stopped;
        public bool Mute;
        public Action Callback;
        public AudioSource Source;
    }

    private readonly List<AudioItem> _audios = new List<AudioItem>();

    void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>
    /// 播放背景音乐，替换正在放的音乐
    /// </summary>
    public void PlayMusic(string path, bool loop)
    {
        PlayMusic(path, 1f, loop);
    }

    public void PlayMusic(string path, float volume, bool loop)
    {
        Play(path, true, volume, loop, false, null);
    }

    public void PlayMusic(string path, Action callback, bool loop, bool multiple)
    {
        Play(path, true, 1f, loop, multiple, callback);
    }

    /// <summary>
    /// 播放音效；multiple 为 false 时同名的音效重新开始，不再叠加一个
    /// </summary>
    public void PlaySound(string path, bool loop = false, bool multiple = false)
    {
        Play(path, false, 1f, loop, multiple, null);
    }

    public void PlaySound(string path, Action callback, bool loop, bool multiple)
    {
        Play(path, false, 1f, loop, multiple, callback);
    }

    public void PlayButtonClickSound()
    {
        PlaySound(Constants.ButtonClickSound);
    }

    /// <summary>
    /// 停下同名的声音，保留下来等待 ResumeAudio
    /// </summary>
    public void StopAudio(string name)
    {
        foreach (var item in _audios)
        {
            if (item.Name == name)
            {
                item.Stopped = true;
                item.Source.Pause();
            }
        }
    }

    public void ResumeAudio(string name)
    {
        foreach (var item in _audios)
        {
            if (item.Name == name)
            {
                item.Stopped = false;
                item.Source.UnPause();
            }
        }
    }

    /// <summary>
    /// 同名声音的个数（播放中和停下的）
    /// </summary>
    public int AudioLength(string name)
    {
        int count = 0;
        foreach (var item in _audios)
        {
            if (item.Name == name)
            {
                count++;
            }
        }
        return count;
    }

    private void Play(string path, bool isMusic, float volume, bool loop, bool multiple, Action callback)
    {
        // Entries are matched by the clip's name, not by the path passed in.
        var clip = Resources.Load<AudioClip>(path);
        if (isMusic)
        {
            // Music entries with a different clip name are destroyed and removed first, so only
            // one music name remains and the same music restarts in place.
            foreach (var a in _audios)
            {
                if (a.IsMusic && a.Name != clip.name)
                {
                    Destroy(a.Source);
                }
            }
            _audios.RemoveAll(a => a.IsMusic && a.Name != clip.name);
        }

        // With multiple false, an entry of the same name, music or sound, is reused and restarted
        // from zero; with multiple true, a new source plays alongside.
        AudioItem item = multiple ? null : _audios.Find(a => a.Name == clip.name);
        if (item == null)
        {
            item = new AudioItem { Name = clip.name, Clip = clip, Source = gameObject.AddComponent<AudioSource>() };
            _audios.Add(item);
        }
        item.IsMusic = isMusic;
        item.Loop = loop;
        item.Volume = volume;
        item.Played = 0;
        item.Stopped = false;
        item.Callback = callback;
        item.Mute = !IsOn(isMusic ? Constants.IsPlayMusic : Constants.IsPlaySound);
        item.Source.clip = clip;
        item.Source.loop = loop;
        item.Source.volume = volume;
        item.Source.mute = item.Mute;
        item.Source.Play();
    }

    private static bool IsOn(string key)
    {
        // A switch that was never saved counts as on.
        return !Persistence.ExistKey(key) || Persistence.Get<bool>(key);
    }

    void Update()
    {
        if (_audios.Count == 0)
        {
            return;
        }

        bool music = IsOn(Constants.IsPlayMusic);
        bool sound = IsOn(Constants.IsPlaySound);
        // Finished items are collected and removed after the loop, because removing from _audios
        // while iterating it would throw.
        var finished = new List<AudioItem>();
        foreach (var item in _audios)
        {
            item.Mute = item.IsMusic ? !music : !sound;
            item.Source.mute = item.Mute;
            if (item.Stopped)
            {
                continue;
            }

            item.Played += Time.unscaledDeltaTime;
            // Example: a 2.5 s looping clip at Played 2.6 wraps to 0.1, while a non-looping one is
            // queued as finished.
            if (item.Played >= item.Clip.length)
            {
                if (item.Loop)
                {
                    // A zero-length clip resets Played to 0 instead of getting NaN from a modulo
                    // by zero.
                    item.Played = item.Clip.length > 0 ? item.Played % item.Clip.length : 0;
                }
                else
                {
                    finished.Add(item);
                }
            }
        }

        foreach (var item in finished)
        {
            _audios.Remove(item);
            Destroy(item.Source);
            // The callback runs after removal, so it can start the same clip again without finding
            // the old entry.
            if (item.Callback != null)
            {
                item.Callback();
            }
        }
    }
}
