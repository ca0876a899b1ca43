/*
 * Starts each test already in the game scene by playing in from the menu, then drives it with
 * input axes and waits through Do. Assertions read back the player and guard transforms, the gem
 * counter, the guard's AI state and its status light, and the text printed while the commands ran.
 * xUnit builds a new instance for each test, so every test starts from a fresh run. Some steps set
 * the player's position directly to skip the walk.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class LevelTests : Run
{
    readonly Transform player, guard;
    readonly EnemyController enemy;

    public LevelTests()
    {
        Play();
        player = Get<Transform>("Player");
        guard = Get<Transform>("Guard");
        enemy = Get<EnemyController>("Guard");
    }

    [Fact]
    public void PlayerWalksAlongItsFacingTurnsAndStopsAtTheWall()
    {
        Do("axis Vertical 1", "wait 0.5");
        // The distance to the expected point must round to zero at three decimals, so half a
        // second of forward input has to end at (0, 0.5, 2.5).
        Assert.Equal(0, Vector3.Distance(new Vector3(0, 0.5f, 2.5f), player.position), 3);
        Do("axis Vertical 0", "axis Horizontal 1", "wait 0.44");
        Assert.Equal(88f, Vector3.Angle(new Vector3(0, 0, 1), player.forward), 2);
        // After the turn the player faces roughly +x, so a second of forward input from x = 1 must
        // end with x held between 3.9 and 4.
        player.position = new Vector3(1, 0.5f, 8);
        Do("axis Horizontal 0", "axis Vertical 1", "wait 1");
        Assert.InRange(player.position.x, 3.9f, 4f);
        Assert.Equal(0.5f, player.position.y);
    }

    [Fact]
    public void GemsAreCountedOffAndTheLastOneWins()
    {
        // Do returns only the text printed during these commands, and Count counts the matches in
        // it.
        var said = Do("axis Vertical 1", "wait 1.6");
        Assert.Equal(2, Count(said, "pickup on Player"));
        Assert.Equal(1, Get<LevelManager>("LevelManager").gemsRemaining);
        Assert.Null(GameObject.Find("Gem1"));
        Assert.DoesNotContain("PLAYER WINS!", said);
        player.position = new Vector3(3, 0.5f, 6.5f);
        said = Do("wait 0.2");
        Assert.Equal(1, Count(said, "pickup on Player"));
        Assert.Equal(1, Count(said, "PLAYER WINS!"));
        Assert.Equal(0, Get<LevelManager>("LevelManager").gemsRemaining);
    }

    [Fact]
    public void GuardSpotsAPlayerInTheOpenAndChasesIt()
    {
        player.position = new Vector3(4, 0.5f, 9.7f);
        string said = "";
        // Polls in 0.02 s steps, 2 s at most, and keeps each step's text so the alert from the
        // switching step is counted.
        for (int i = 0; i < 100 && enemy.myAIState != EnemyController.AIState.Chase; i++) said += Do("wait 0.02");
        Assert.Equal(EnemyController.AIState.Chase, enemy.myAIState);
        Assert.Equal(enemy.lightColorChase, Get<Light>("StatusLight").color);
        said += Do("wait 0.1");
        Assert.Equal(1, Count(said, "alert on Guard"));
        // A positive dot product means the agent's velocity points toward the player.
        Assert.True(Vector3.Dot(Get<NavMeshAgent>("Guard").velocity, player.position - guard.position) > 0);
    }

    [Fact]
    public void GuardIgnoresFarOffConeOrHiddenPlayersAndGivesUpAChase()
    {
        // With rotation stopped, the offsets from Ahead stay relative to a fixed forward.
        enemy.rotateSpeed = 0;
        string said = "";
        bool Seen(Vector3 at)
        {
            player.position = at;
            said += Do("wait 0.1");
            return enemy.myAIState == EnemyController.AIState.Chase;
        }
        // Turns the flat forward by the given degrees about y and scales it, e.g. forward (0,0,1)
        // at 90° gives (1,0,0).
        Vector3 Ahead(float distance, float degrees)
        {
            var f = guard.forward;
            float r = degrees * MathF.PI / 180;
            return guard.position + new Vector3(f.x * MathF.Cos(r) + f.z * MathF.Sin(r), 0, f.z * MathF.Cos(r) - f.x * MathF.Sin(r)) * distance;
        }
        Assert.False(Seen(Ahead(3.1f, 0)));
        Assert.False(Seen(Ahead(2, 45)));
        // Atan2 gives the current yaw, so turning by -90 minus it leaves yaw -90, e.g. 30 turns by
        // -120.
        guard.Rotate(0, -90 - MathF.Atan2(guard.forward.x, guard.forward.z) * 180 / MathF.PI, 0);
        Assert.False(Seen(new Vector3(4, 0.5f, 8)));
        Assert.True(Seen(new Vector3(4, 0.5f, 9.3f)));

        player.position = new Vector3(4, 0.5f, 20);
        said += Do("wait 2");
        Assert.Equal(EnemyController.AIState.Idle, enemy.myAIState);
        Assert.Equal(enemy.lightColorIdle, Get<Light>("StatusLight").color);
        Assert.True(Seen(Ahead(1.5f, 0)));
        // The total covers both chases in this test, one alert each.
        Assert.Equal(2, Count(said, "alert on Guard"));
    }
}
