/*
 * Plays the EMajorNotes cue through AudioManager at this object's position each time intervalTime
 * seconds of frame time have built up.
 */
using UnityEngine;

public class AudioClipRepeater : MonoBehaviour
{
    private float timer = 0f;
    public float intervalTime = 0.6f;

    public AudioCue EMajorNotes;

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;

        if (timer >= intervalTime)
        {
            AudioManager.Get.PlayAudioCue(EMajorNotes, transform.position);
            timer = 0f;
        }
    }
}
