using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "Audio Cue")]
public class AudioCue : ScriptableObject
{
    [SerializeField] private string _mixerGroup = string.Empty; // the target mixer group

    [SerializeField, MinMaxRange(0.0f, 1.0f)] private RangedFloat _volume = new RangedFloat(1f, 1f); // the overall volume

    [SerializeField, MinMaxRange(0.0f, 2.0f)] private RangedFloat _pitch = new RangedFloat(1f, 1f); // the overall pitch

    [SerializeField, Range(0f, 1f)] private float _spatialBlend = 1f; // the spatial blend setting of the AudioSource

    /// <summary>
    /// Used by AudioManager as the divisor of its distance score, where higher means more
    /// important. Play below does not set the source's own priority.
    /// </summary>
    [SerializeField, Range(0, 256)] private int _priority = 128; // the AudioSource's priority

    [SerializeField] private List<AudioClip> _audioClips = new List<AudioClip>(); //the collection of possible clips

    public string mixerGroup { get { return _mixerGroup; } } // getter only

    /// <summary>
    /// Each read draws a new value, so read it once when the same value is needed twice. A range of
    /// 0.8 to 1 can return anything in between.
    /// </summary>
    public float volume { get { return Random.Range(_volume.minValue, _volume.maxValue); } } // getter only

    public float pitch { get { return Random.Range(_pitch.minValue, _pitch.maxValue); } } // getter only

    public float spatialBlend { get { return _spatialBlend; } } // getter only

    public int priority { get { return _priority; } } // getter only
    
    public List<AudioClip> audioClips { get { return _audioClips; } } // getter only

    public AudioClip audioClip
    {
        get
        {
            // An empty list gives null instead of throwing.
            if (_audioClips.Count == 0)
                return null;
            else
            {
                return _audioClips[Random.Range(0, _audioClips.Count)];
            }
        }
    }

    // plays a random clip of audiocue on the provided AudioSource
    public void Play(AudioSource source)
    {

        if (_audioClips.Count == 0)
            return;

        source.clip = _audioClips[Random.Range(0, _audioClips.Count)];
        source.volume = Random.Range(_volume.minValue, _volume.maxValue);
        source.pitch = Random.Range(_pitch.minValue, _pitch.maxValue);
        source.Play();
    }
    
}
