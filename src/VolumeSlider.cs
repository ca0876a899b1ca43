/*
 * Converts the slider's linear value to decibels with 20·log10, so 0.5 gives about −6 dB. It sets
 * that on the named mixer parameter and saves the raw slider value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class VolumeSlider : MonoBehaviour
{
    public AudioMixer mixer;
    public string mixerGroupName;
    public string playerPrefName;
    Slider slider;
    void Awake()
    {
        slider = GetComponent<Slider>();
    }
    public void SetLevel()
    {
        if(mixer!=null && slider != null)
        {
            mixer.SetFloat(mixerGroupName, Mathf.Log10(slider.value) * 20);
            PlayerPrefs.SetFloat(playerPrefName, slider.value);
        }
    }
}
