/*
 * Runs the game from text commands on standard input. Start hands Build to SceneManager as the
 * scene builder, asks for the title scene and steps one frame; the engine applies a pending load
 * only at the end of a step, so Build("Title") runs then. Run parses one command per call: key
 * sets Input.anyKey for exactly one stepped frame, axis sets a value that lasts until changed,
 * click sends OnMouseDown, wait steps frames and look prints the scene. Build creates each scene
 * in code. Objects made with no parent are prefabs: they stay out of the scene and are reached
 * only through the fields that hold them.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>The host's part: builds the scenes in code, for the scene files, steps frames, feeds input.</summary>
public static class Host
{
    public static void Start()
    {
        // This must be set before the step below, because that step calls the builder to apply the
        // pending load.
        SceneManager.builder = Build;
        SceneManager.LoadScene("Title");
        // If a scene is already loaded, its objects get this one more frame before the roots are
        // cleared and Title is built.
        Engine.Step();
    }

    /// <summary>Runs one command: key, axis NAME VALUE, click NAME, wait N or look.</summary>
    public static void Run(string command)
    {
        // Split with RemoveEmptyEntries so repeated spaces add no empty words; a blank line then
        // matches no case and does nothing, as does an unknown command, while a command missing
        // its argument throws IndexOutOfRangeException.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : "")
        {
            case "key":
                // Scripts reading anyKey during this one step see it true; it is false again
                // before any later frame.
                Input.anyKey = true;
                Engine.Step();
                Input.anyKey = false;
                break;
            case "axis":
                // InvariantCulture parses "0.5" the same under every locale; GetAxis gives 0 for a
                // name never set.
                Input.axes[words[1]] = float.Parse(words[2], CultureInfo.InvariantCulture);
                break;
            case "click":
                // Find matches the exact name among active objects only, parents first, so the
                // prefabs named Tower and Wall are never hit; "click Tower" reaches a menu part
                // only while its menu is shown, and nothing happens if no object matches.
                GameObject.Find(words[1])?.SendMessage("OnMouseDown");
                break;
            case "wait":
                // A count of zero or less steps nothing; a non-number throws FormatException.
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    Engine.Step();
                }
                break;
            case "look":
                Console.WriteLine(SceneManager.GetActiveScene().name);
                foreach (Transform t in GameObject.FindObjectsOfType<Transform>())
                {
                    ParticleSystem particles = t.GetComponent<ParticleSystem>();
                    // A missing ParticleSystem converts to false, so only objects that have one
                    // get the playing or stopped suffix, e.g. "Particles (0.00, 0.00, 10.00)
                    // facing (0.00, 0.00, 1.00) stopped".
                    Console.WriteLine($"{t.gameObject.name} {t.position} facing {t.forward}" + (particles ? (particles.isPlaying ? " playing" : " stopped") : ""));
                }
                break;
        }
    }

    /// <summary>
    /// Any other scene name, such as the ones loaded on a win or a loss, builds nothing and leaves
    /// an empty scene.
    /// </summary>
    static void Build(string scene)
    {
        if (scene == "Title")
        {
            new GameObject("Title").AddComponent<StartGame>();
        }
        else if (scene == "MainScene")
        {
            BuildMainScene();
        }
    }

    static void BuildMainScene()
    {
        // The GameManager object at the origin is the parent of every scene object below, so
        // distances measured from it start at (0, 0, 0).
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        Transform root = game.transform;
        game.playerStartLocation = Add("PlayerStart", root, 0, 0, 0).transform;
        game.spiritsSpawnPos = Add("SpiritsSpawn", root, 0, 0, 40).transform;
        // EnnemyBase sits at the spirits' spawn point: distance 0 is under the summed radii 2 +
        // 0.5, so a spawned spirit starts inside its trigger.
        Building(Add("Base", root, 0, 0, -20, 2f, "Base"), "PlayerBase", 5);
        Building(Add("EnnemyBase", root, 0, 0, 40, 2f, "EnnemyBase"), "EnnemyBase", 10);
        GameObject player = Add("Player", root, 0, 0, 0, 0.5f, "Player");
        player.AddComponent<PlayerManager>();
        player.AddComponent<Script>().rotspeed = 90f;
        player.AddComponent<Animator>();

        // Add with a null parent makes a prefab, so this tower is not in the scene and serves only
        // as a template.
        BuildingManager tower = Building(Add("Tower", null, 0, 0, 0, 1.5f), "Tower", 5);
        // The spawner is a child 3 units above the tower; a copy keeps that local offset, wherever
        // the copy is placed.
        tower.rocketSpawner = Add("RocketSpawner", tower.transform, 0, 3, 0).transform;
        tower.rocketPrefab = Add("Rocket", null, 0, 0, 0, 0.5f).AddComponent<RocketManager>();
        // Index 0 is the tower and 1 the wall, the ids the menu parts below carry.
        game.buildingsPrefabs = new[] { tower.gameObject, Building(Add("Wall", null, 0, 0, 0, 1.5f), "Wall", 3).gameObject };
        GameObject spirit = Add("Spirit", null, 0, 0, 0, 0.5f, "Spirit");
        game.spiritPrefab = spirit.AddComponent<SpiritManager>();
        game.spiritPrefab.damage = 1;
        // At speed 5 and 0.02 s a frame, a spirit moves 0.1 units per frame.
        spirit.AddComponent<NavMeshAgent>().speed = 5f;

        // Slot1 is nearer the GameManager than the base, Slot2 as near as Slot1, Slot3 farther.
        float[] xs = { 0, 10, -30 }, zs = { 10, 0, 0 };
        for (int i = 0; i < 3; i++)
        {
            // Slot positions are (0,0,10), (10,0,0) and (-30,0,0); with the player's radius of
            // 0.5, the player touches a slot within 2.5 units of its centre.
            SlotManager slot = Add("Slot" + (i + 1), root, xs[i], 0, zs[i], 2f).AddComponent<SlotManager>();
            slot.gameManager = game;
            slot.slotParticles = Add("Particles", slot.transform, xs[i], 0, zs[i]).AddComponent<ParticleSystem>();
            GameObject menu = Add("Menu", slot.transform, xs[i], 2, zs[i]);
            menu.AddComponent<LookAtPlayer>().playerPos = player.transform;
            Add("Tower", menu.transform, xs[i] - 1, 2, zs[i], 0.5f).AddComponent<TierPartTrigger>().myBuildingId = 0;
            Add("Wall", menu.transform, xs[i] + 1, 2, zs[i], 0.5f).AddComponent<TierPartTrigger>().myBuildingId = 1;
            // Deactivated after its parts are added, so the whole menu is skipped by Find,
            // triggers and updates until shown.
            menu.SetActive(false);
            slot.slotTiers[0] = menu;
        }
    }

    /// <summary>An object without a parent here is a prefab.</summary>
    static GameObject Add(string name, Transform parent, float x, float y, float z, float radius = 0f, string tag = "Untagged")
    {
        // A non-prefab is first added to the roots; setting its parent below moves it from the
        // roots into the parent's children.
        var g = new GameObject(name, parent == null) { tag = tag };
        if (parent != null)
        {
            g.transform.parent = parent;
        }
        // Set after parenting, so the value is a world position that the setter converts to a
        // local one.
        g.transform.position = new Vector3(x, y, z);
        // With a radius of 0 the object gets no collider and takes part in no trigger.
        if (radius > 0)
        {
            g.AddComponent<Collider>().radius = radius;
        }
        return g;
    }

    /// <summary>Every structure is 3 units tall and rises at a build speed of 1, in 50 frames.</summary>
    static BuildingManager Building(GameObject g, string type, int pv)
    {
        BuildingManager building = g.AddComponent<BuildingManager>();
        (building.buildingType, building.pv, building.buildingSize, building.buildingBuildSpeed) = (type, pv, 3f, 1f);
        return building;
    }
}
