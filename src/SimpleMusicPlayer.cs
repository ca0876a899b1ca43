using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// used for simple games and game demos
// just plays the attached audio after a short delay and fades it in


public class SimpleMusicPlayer : MonoBehaviour
{
	/// <summary>
	/// Start saves the inspector volume of the AudioSource as the fade target, then sets the source
	/// to zero so playback begins silent.
	/// </summary>
	public float startDelayTime = 0.5f; // time to wait before music starts after loading level
	public float fadeInDuration = 2; // amount of time it takes after music starts until it's at full volume
	AudioSource audSrc;
	float targetVolume = 0;
	float startTime = 0;
	bool hasStarted = false;

	void Awake()
	{
		audSrc = GetComponent<AudioSource>();
	}

	void Start()
	{
		startTime = Time.time;
		targetVolume = audSrc.volume;
		audSrc.volume = 0;
	}

	void Update()
	{
		if (hasStarted == false)
		{
			if (Time.time > (startTime + startDelayTime))
			{
				MusicPlayerStart();
				StartCoroutine("FadeVolumeUp", fadeInDuration);
				hasStarted = true;
			}
		}
	}

	void MusicPlayerStart()
    {
        if(audSrc != null)
        {
			audSrc.Play();
		}
    }

	IEnumerator FadeVolumeUp(float fadeInDuration)
	{
		while (Time.time < (startTime+startDelayTime+ fadeInDuration))
		{
			// Time is counted from when playback began. With a delay of 0.5 and a fade of 2, at
			// startTime + 1.5 the elapsed time is 1 and the volume is half the target.
			float elapsedTime = (Time.time - startTime) - startDelayTime;
			audSrc.volume = Mathf.Lerp(0, targetVolume, elapsedTime / fadeInDuration);
			yield return null;
		}
		// Sets the exact target once the loop ends, because the loop exits before it reaches full
		// volume.
		audSrc.volume = targetVolume;
		yield return null;
	}
}
