/*
 * Runs an enemy through two states. While idle it spins in place and looks for the player. When
 * the player is in range, inside the view cone and is the first thing a linecast hits, the enemy
 * starts a chase. A chase steers the NavMeshAgent to the last sighted position until the enemy has
 * lingered near that spot past timeUntilGiveUpChase. The status light and a one-time alert sound
 * follow these state changes.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public float rotateSpeed = 200f;
    public float moveSpeed = 10f;

    public float fieldOfView = 80f;
    public float viewDistance = 3f;

    public float timeUntilGiveUpChase = 1f;

    public Light myStatusLight;
    public Color32 lightColorIdle;
    public Color32 lightColorChase;

    public AIState myAIState = AIState.None;
    public Vector3 lastSightedPosition = Vector3.zero;
    public float searchingTimer = 0f;
    private bool isAlerted = false;

    private AudioSource audSrc = null;
    public AudioClip audio_Alert;

    private GameObject player;
    private UnityEngine.AI.NavMeshAgent agent;
    UnityEngine.AI.NavMeshPath path;

    private RaycastHit hit;

    void Start()
    {
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        myStatusLight = GetComponentInChildren<Light>();
        audSrc = GetComponentInChildren<AudioSource>();

        player = GameObject.FindGameObjectWithTag("Player");
        path = new UnityEngine.AI.NavMeshPath();

        // Update does nothing until this runs, because the state starts at None.
        myAIState = AIState.Idle;
    }

    void Update()
    {
        if (myAIState == AIState.Idle) Idle();
        if (myAIState == AIState.Chase) Chase();
    }

    private void Idle()
    {
        transform.RotateAround(transform.position, Vector3.up, rotateSpeed * Time.deltaTime);

        if (Vector3.Distance(player.transform.position, transform.position) < viewDistance)
        {
            // The cone is split around forward: with fieldOfView 80, the player must be within 40
            // degrees of the facing direction.
            if (Vector3.Angle(player.transform.position - transform.position, transform.forward) <= fieldOfView/2f)
            {
                if (Physics.Linecast(transform.position, player.transform.position, out hit))
                {
                    // Only a first hit on a collider whose object is named Player counts, so
                    // anything between the two blocks sight.
                    if (hit.collider.name == "Player")
                    {
                        lastSightedPosition = player.transform.position;
                        searchingTimer = 0f;
                        myAIState = AIState.Chase;

                        myStatusLight.color = lightColorChase;

                        if (!isAlerted)
                        {
                            isAlerted = true;
                            audSrc.PlayOneShot(audio_Alert);
                        }
                        
                    }
                }
            }
        }
    }

    private void Chase()
    {
        if (Vector3.Distance(player.transform.position, transform.position) < viewDistance)
        {
            if (Vector3.Angle(player.transform.position - transform.position, transform.forward) <= fieldOfView / 2f)
            {
                // A fresh sighting during the chase moves the target and resets the give-up timer.
                if (Physics.Linecast(transform.position, player.transform.position, out hit))
                {
                    if (hit.collider.name == "Player")
                    {
                        lastSightedPosition = player.transform.position;
                        searchingTimer = 0f;
                        myAIState = AIState.Chase;
                    }
                }
            }
        }

        agent.CalculatePath(lastSightedPosition, path);

        agent.destination = lastSightedPosition;

        // The give-up timer only advances while the enemy is within 3 units of where it last saw
        // the player.
        if (Vector3.Distance(lastSightedPosition, transform.position) < 3f)
        {
            searchingTimer += Time.deltaTime;
        }

        // Example: with timeUntilGiveUpChase 1, just over a second spent near that spot without a
        // new sighting ends the chase.
        if (searchingTimer > timeUntilGiveUpChase)
        {
            myAIState = AIState.Idle;
            myStatusLight.color = lightColorIdle;
            // Clearing isAlerted lets the next sighting play the alert sound again.
            isAlerted = false;
        }
        
    }

    public enum AIState
    {
        None,
        Idle,
        Chase
    }
}
