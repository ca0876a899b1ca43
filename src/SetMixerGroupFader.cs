/*
 * At start, asks AudioManager, if one exists, to fade the named mixer group to the target level
 * over the fade duration.
 */
using UnityEngine;

public class SetMixerGroupFader : MonoBehaviour
{
    public string _mixerGroupName = "Music";
    public float _targetLevel = 10f;
    public float _fadeDuration = 3f;

    private void Start()
    {
        if (AudioManager.Get)
        {
            AudioManager.Get.SetTrackVolume(_mixerGroupName, _targetLevel, _fadeDuration);
        }
    }
}
