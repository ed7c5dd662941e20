/*
 * Plays the game through the same Host commands as the console, then asserts on live objects.
 * Engine, input and scene state are static, so the constructor clears the axes and restarts the
 * host before each test, and parallel runs are turned off. Each test begins one frame into a
 * freshly built MainScene. Helpers look objects up by name at every use, and Until steps single
 * frames until a condition holds or 3000 frames have passed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;
using static UnityEngine.GameObject;
using static UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the jobs on the example's scenes, from the title scene on, as the example does.</summary>
public class GameTests
{
    public GameTests()
    {
        // Without this, an axis left at 1 by an earlier test would keep moving or turning the new
        // player.
        Input.axes.Clear();
        Host.Start();
        // The key frame loads MainScene at its end; the extra frame runs Start on the new scene's
        // scripts, since a step starts only the scripts that are active when the step begins.
        Play("key", "wait 1");
    }

    /// <summary>
    /// Looked up at every use, so these follow the objects of whichever scene is loaded.
    /// </summary>
    static GameManager game => Get<GameManager>("GameManager");
    static Transform player => Find("Player").transform;
    static string scene => SceneManager.GetActiveScene().name;

    static void Play(params string[] commands) => Array.ForEach(commands, Host.Run);

    /// <summary>
    /// Throws NullReferenceException when no active object has the name.
    /// </summary>
    static T Get<T>(string name) => Find(name).GetComponent<T>();

    static void Until(Func<bool> done)
    {
        // 3000 frames at 0.02 s each is 60 seconds of game time.
        for (int i = 0; i < 3000 && !done(); i++)
        {
            Play("wait 1");
        }
        // Checked once more so that running out of frames fails the test.
        Assert.True(done());
    }

    /// <summary>The triggers and a shown menu get their frames.</summary>
    static void MoveTo(string name)
    {
        // A teleport without walking: the first frame sees the trigger begin, and a menu shown in
        // that frame starts its script only in the next.
        player.position = Find(name).transform.position;
        Play("wait 2");
    }

    /// <summary>The part is up in the last frame.</summary>
    static SlotManager Build(string slot, string part)
    {
        MoveTo(slot);
        Play("click " + part, "wait 51");
        return Get<SlotManager>(slot);
    }

    /// <summary>
    /// Set on the prefab, so every spirit copied from it afterwards has speed 0 and stays at the
    /// spawn point.
    /// </summary>
    static void StillSpirits() => game.spiritPrefab.GetComponent<NavMeshAgent>().speed = 0f;

    static void AssertWaveCountInStep() => Assert.Equal(FindGameObjectsWithTag("Spirit").Length, game.spiritsCount);

    /// <summary>
    /// Within 0.01 units, which absorbs rounding from the quaternion math.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f);

    [Fact]
    public void AnyKeyOnTheTitleLoadsTheMainScene()
    {
        Host.Start();
        Play("wait 5");
        Assert.Equal("Title", scene);
        // The load applies at the end of this same step, so the scene has already changed when the
        // command returns.
        Play("key");
        Assert.Equal("MainScene", scene);
    }

    [Fact]
    public void TheAxesTurnThePlayerAndMoveItAlongItsFacing()
    {
        // 50 frames are one second; the test expects this to turn the player a quarter turn, from
        // facing +z to facing +x.
        Play("axis Horizontal 1", "wait 50");
        Assert.Equal(1f, player.GetComponent<Animator>().GetFloat("Hori"));
        Play("axis Horizontal 0", "axis Vertical 1", "wait 26");
        Assert.Equal(1f, player.GetComponent<Animator>().GetFloat("Verti"));
        AssertNear(new Vector3(1, 0, 0), player.forward);
        AssertNear(new Vector3(5, 0, 0), player.position);
    }

    [Fact]
    public void ASlotMenuTurnsToFaceThePlayer()
    {
        MoveTo("Slot2");
        Transform menu = Get<SlotManager>("Slot2").slotTiers[0].transform;
        // 1.5 units from Slot2 at (10,0,0), still inside its 2.5 reach, so the menu stays shown;
        // the menu at (10,2,0) then sees the player along (1.5,-2,0), length 2.5, so its forward
        // should be (0.6,-0.8,0).
        player.position = new Vector3(11.5f, 0, 0);
        Play("wait 1");
        Vector3 toPlayer = player.position - menu.position;
        AssertNear(toPlayer * (1 / toPlayer.magnitude), menu.forward);
    }

    [Fact]
    public void WalkingIntoAnIdleSlotShowsItsMenuAndPlaysItsParticles()
    {
        SlotManager slot = Get<SlotManager>("Slot1");
        // The player starts facing +z, so Vertical 1 walks it into Slot1 at (0,0,10) and, 50
        // frames later, out of it again.
        Play("axis Vertical 1", "wait 50");
        Assert.True(slot.slotTiers[0].activeSelf && slot.slotParticles.isPlaying);
        Play("wait 50");
        Assert.False(slot.slotTiers[0].activeSelf || slot.slotParticles.isPlaying);
    }

    [Fact]
    public void ClickingAMenuPartRaisesItsBuildingAndMakesTheSlotATarget()
    {
        SlotManager slot = Build("Slot1", "Tower");
        Transform building = slot.currentBuildingPrefab.transform;
        Assert.Equal("Tower", building.GetComponent<BuildingManager>().buildingType);
        Assert.Equal("Build", slot.currentState);
        Assert.Contains(slot.transform, game.targets);
        // A height of 0 is fully raised; a fully sunk structure stands at -3, its height of 3
        // below.
        Assert.Equal(0f, building.position.y, 2);
    }

    [Fact]
    public void LeavingMidBuildSinksItAndComingBackResumesRaising()
    {
        MoveTo("Slot1");
        Play("click Wall", "wait 20");
        SlotManager slot = Get<SlotManager>("Slot1");
        MoveTo("PlayerStart");
        MoveTo("Slot1");
        Assert.Equal("Building", slot.currentState);
        MoveTo("Slot2");
        Play("click Tower", "wait 40");
        // Each slot keeps its own progress.
        Assert.Equal("Building", Get<SlotManager>("Slot2").currentState);
        // Slot1 began sinking once the player left it for Slot2.
        Assert.Equal("Unbuilding", slot.currentState);
        Play("wait 12");
        Assert.Equal("Idle", slot.currentState);
        // Back at -3, the full height below ground.
        Assert.Equal(-3f, slot.currentBuildingPrefab.transform.position.y, 1);
    }

    [Fact]
    public void AStructureStartsAWaveOfFiveSpiritsPerTargetOneEveryTwoSeconds()
    {
        StillSpirits();
        SlotManager slot = Build("Slot1", "Wall");
        Play("wait 99");
        Assert.Equal(1, game.spiritsCount);
        // The player consumes the first spirit; no wave starts before this one is all spawned.
        player.position = game.spiritsSpawnPos.position;
        // 1000 frames are 20 seconds, ten of the two-second spawn intervals.
        Play("wait 1000");
        GameObject[] spirits = FindGameObjectsWithTag("Spirit");
        Assert.Equal(9, spirits.Length);
        Assert.All(spirits, s => Assert.Same(slot.transform, s.GetComponent<SpiritManager>().currentTarget));
        Assert.All(spirits, s => AssertNear(game.spiritsSpawnPos.position, s.transform.position));
        // They stand inside the enemy base, which lets them pass.
        Assert.Equal(10, Get<BuildingManager>("EnnemyBase").pv);
    }

    [Fact]
    public void SpiritsWearABuildingDownUntilItFallsAndTheyRetarget()
    {
        SlotManager slot = Build("Slot1", "Wall");
        BuildingManager wall = slot.currentBuildingPrefab.GetComponent<BuildingManager>();
        // The wall starts with pv 3, so this waits for the first hit.
        Until(() => wall.pv == 2);
        AssertWaveCountInStep();
        // A destroyed object converts to false, so this waits until the wall is gone.
        Until(() => !wall);
        Assert.Equal("Idle", slot.currentState);
        Play("wait 100");
        Assert.All(FindObjectsOfType<SpiritManager>(), s => Assert.Same(Find("Base").transform, s.currentTarget));
        // Only the player's base remains a target.
        Assert.Single(game.targets);
    }

    [Fact]
    public void ATowerFiresRocketsAtTheEnemyBaseAndAtSpirits()
    {
        Build("Slot1", "Tower");
        BuildingManager enemyBase = Get<BuildingManager>("EnnemyBase");
        // The enemy base starts with pv 10, so this waits for the first rocket hit.
        Until(() => enemyBase.pv == 9);
        GameObject spirit = FindObjectsOfType<RocketManager>().Single().target.gameObject;
        Assert.Equal("Spirit", spirit.tag);
        Until(() => !spirit);
        AssertWaveCountInStep();
        Assert.Single(FindObjectsOfType<RocketManager>());
    }

    [Fact]
    public void TheEnemyBaseFallingWinsAndThePlayersBaseFallingLoses()
    {
        // Down to 1 so that a single rocket hit ends the game.
        Get<BuildingManager>("EnnemyBase").pv = 1;
        Build("Slot1", "Tower");
        Until(() => scene == "YouWin");
        // Restarting from the win screen goes back through the title to a new MainScene.
        Host.Start();
        Play("key", "wait 1");
        Get<BuildingManager>("Base").pv = 1;
        // Slot3 is farther from the GameManager than the base, so the spirits go for the base.
        Build("Slot3", "Wall");
        Until(() => scene == "GameOver");
    }

    [Fact]
    public void ASpiritTouchingThePlayerIsConsumedAndSendsThePlayerBack()
    {
        SlotManager slot = Build("Slot1", "Wall");
        player.position = new Vector3(0, 0, 20);
        // Spirits walk from z 40 toward Slot1 at z 10 and meet the player at z 20; the player is
        // set back to PlayerStart exactly, so exact equality is safe.
        Until(() => player.position.z == 0);
        AssertWaveCountInStep();
        Assert.Equal(3, slot.currentBuildingPrefab.GetComponent<BuildingManager>().pv);
    }

    [Fact]
    public void AWaveIsCappedAtTwentySpirits()
    {
        StillSpirits();
        // With the base already listed, five targets would ask for 25 spirits; 2100 frames give
        // enough spawn time for the count to reach the cap of 20.
        game.targets.AddRange(Enumerable.Repeat(Find("Slot2").transform, 4));
        Play("wait 2100");
        Assert.Equal(20, game.spiritsCount);
    }

    [Fact]
    public void NearestTargetChoicesKeepTheFirstOfEquals()
    {
        StillSpirits();
        Transform slot1 = Find("Slot1").transform, slot2 = Find("Slot2").transform;
        // Slot1 and Slot2 both lie 10 units from the GameManager, and Slot2 comes first in this
        // list.
        game.targets.AddRange(new[] { Find("Slot3").transform, slot2, slot1 });
        Play("wait 102");
        // Slot1 and Slot2 are equally near the GameManager.
        Assert.Same(slot2, game.spawningTarget);
        SpiritManager[] spirits = FindObjectsOfType<SpiritManager>();
        // At (10,0,5) this spirit is 5 from Slot2 and about 11.2 from Slot1, while the other,
        // still at (0,0,40), is 30 from Slot1 and about 41.2 from Slot2.
        spirits[1].transform.position = new Vector3(10, 0, 5);
        game.MajSpiritsTarget();
        Assert.Equal(new[] { slot1, slot2 }, spirits.Select(s => s.currentTarget));
        // Placed at Slot2, the rocket is 5 from the moved spirit and about 41.2 from the one at
        // the spawn point.
        RocketManager rocket = Instantiate(game.buildingsPrefabs[0].GetComponent<BuildingManager>().rocketPrefab, slot2.position, Quaternion.identity, null);
        rocket.findTarget();
        Assert.Same(spirits[1].transform, rocket.target);
    }

    [Fact]
    public void OnlyThePlayerCountsInASlot()
    {
        StillSpirits();
        SlotManager slot = Get<SlotManager>("Slot2");
        game.targets.Add(slot.transform);
        Play("wait 1");
        // A spirit standing in the slot must not open the menu or start the particles.
        FindGameObjectWithTag("Spirit").transform.position = slot.transform.position;
        Play("wait 2");
        Assert.False(slot.slotTiers[0].activeSelf || slot.slotParticles.isPlaying);
    }
}
