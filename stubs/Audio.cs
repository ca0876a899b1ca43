// Stand-in for the Unity engine (the host, not rebuilt here): silent clips, sources that print
// what they play, listeners and a mixer of named groups with exposed levels in dB.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>The speaker: Play and PlayOneShot print a line; a played clip ends after its length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        float played;

        public void Play()
        {
            isPlaying = true;
            isPaused = false;
            played = 0;
            Speak(clip);
        }

        public void Stop() => isPlaying = isPaused = false;

        public void Pause()
        {
            if (isPlaying) { isPlaying = false; isPaused = true; }
        }

        public void UnPause()
        {
            if (isPaused) { isPaused = false; isPlaying = true; }
        }

        public void PlayOneShot(AudioClip clip) => Speak(clip);

        void Speak(AudioClip c) =>
            Console.WriteLine($"[audio] {c?.name} on {name} at {transform.position} volume {volume:F2} pitch {pitch:F2} group {outputAudioMixerGroup?.name ?? "none"}");

        internal override void Step()
        {
            if (isPlaying && clip != null && (played += Time.unscaledDeltaTime) >= clip.length) isPlaying = false;
        }
    }

    public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    /// <summary>Each group's level is exposed under the group's own name, 0 dB at first.</summary>
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> levels = new Dictionary<string, float>();

        public AudioMixer(string name, params string[] groupNames)
        {
            this.name = name;
            foreach (var g in groupNames)
            {
                groups.Add(new AudioMixerGroup { name = g });
                levels[g] = 0f;
            }
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.Contains(subPath)).ToArray();
        public bool GetFloat(string name, out float value) => levels.TryGetValue(name, out value);

        public bool SetFloat(string name, float value)
        {
            if (!levels.ContainsKey(name)) return false;
            levels[name] = value;
            return true;
        }
    }
}
