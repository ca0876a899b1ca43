using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public Gem[] gems;
    public int gemsRemaining = 0;

    // Start is called before the first frame update
    void Start()
    {
        // Counts the array entries, so each gem must be listed exactly once, and null slots are
        // counted too.
        foreach (Gem gem in gems)
        {
            gemsRemaining++;
        }    
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void CheckForWinState()
    {
        // Also passes for an empty list or a count driven below zero by extra pickups.
        if (gemsRemaining <= 0)
        {
            Debug.Log("PLAYER WINS!");
        }
    }

    public void CollectGem()
    {
        gemsRemaining--;
    }
}
