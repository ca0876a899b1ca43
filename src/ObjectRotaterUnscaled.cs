/*
 * Spins this object at per-axis speeds in degrees per second using unscaled frame time, so it
 * keeps turning even when Time.timeScale is zero.
 */
using UnityEngine;

public class ObjectRotaterUnscaled : MonoBehaviour
{
    public float rotateSpeedX = 0f;
    public float rotateSpeedY = 25f;
    public float rotateSpeedZ = 0f;

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(rotateSpeedX * Time.unscaledDeltaTime, rotateSpeedY * Time.unscaledDeltaTime, rotateSpeedZ * Time.unscaledDeltaTime);
    }
}
