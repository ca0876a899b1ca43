/*
 * Spins this object each frame by the per-axis speeds in degrees per second, scaled by game time.
 */
using UnityEngine;

public class ObjectRotater : MonoBehaviour
{
    public float rotateSpeedX = 0f;
    public float rotateSpeedY = 25f;
    public float rotateSpeedZ = 0f;

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(rotateSpeedX * Time.deltaTime, rotateSpeedY * Time.deltaTime, rotateSpeedZ * Time.deltaTime);
    }
}
