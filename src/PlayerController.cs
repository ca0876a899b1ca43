/*
 * Drives the player each frame through a CharacterController. Vertical input moves the player
 * along its facing direction, horizontal input turns it around the up axis, and a fixed downward
 * step acts as gravity. Touching a Gem trigger reports the gem to the assigned LevelManager, hides
 * it, plays the pickup sound and then checks for a win.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float turnSpeed = 200f;
    public float gravityAmount = 10f;

    private Vector3 moveVector = Vector3.zero;
    private Vector3 rotateVector = Vector3.zero;

    private CharacterController characterController = null;

    public LevelManager level = null;

    private AudioSource audSrc = null;
    public AudioClip audio_Pickup;
    public AudioClip audio_Die;

    void Start()
    {
        characterController = GetComponent<CharacterController>();
        audSrc = GetComponent<AudioSource>();
    }

    void Update()
    {
        ProcessMovement();
    }

    private void ProcessMovement()
    {
        float moveX = Input.GetAxis("Horizontal");
        float moveZ = Input.GetAxis("Vertical");
        moveVector = new Vector3(0f, -gravityAmount * Time.deltaTime, moveZ * moveSpeed * Time.deltaTime);
        // The offset is built in local space, so this turns forward input into motion along the
        // player's current facing.
        moveVector = transform.TransformDirection(moveVector);
        rotateVector = new Vector3(0f, moveX * turnSpeed * Time.deltaTime, 0f);

        characterController.Move(moveVector);
        transform.Rotate(rotateVector);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<Gem>())
        {
            level.CollectGem();
            // Deactivating the gem keeps it from being collected a second time.
            other.gameObject.SetActive(false);
            audSrc.PlayOneShot(audio_Pickup);

            level.CheckForWinState();
        }
    }
}
