using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part that Unity plays: builds each scene in code, standing in for the scene files and
/// the values set in the inspector, steps frames and feeds the devices' input.
/// </summary>
public static class Host
{
    public static void Start()
    {
        SceneManager.builder = Build;
        SceneManager.LoadScene("Title");
        Engine.Step();
    }

    /// <summary>Runs one command: key, axis NAME VALUE, click NAME, wait N or look.</summary>
    public static void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : "")
        {
            case "key":
                Input.anyKey = true;
                Engine.Step();
                Input.anyKey = false;
                break;
            case "axis":
                Input.axes[words[1]] = float.Parse(words[2], CultureInfo.InvariantCulture);
                break;
            case "click":
                GameObject.Find(words[1])?.SendMessage("OnMouseDown");
                break;
            case "wait":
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
                    string playing = particles ? (particles.isPlaying ? " playing" : " stopped") : "";
                    Console.WriteLine($"{t.gameObject.name} {t.position} facing {t.forward}{playing}");
                }
                break;
        }
    }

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
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        Transform root = game.transform;
        game.playerStartLocation = Add("PlayerStart", root, 0, 0, 0).transform;
        game.spiritsSpawnPos = Add("SpiritsSpawn", root, 0, 0, 40).transform;
        Building(Add("Base", root, 0, 0, -20, 2f), "PlayerBase", 5).gameObject.tag = "Base";
        Building(Add("EnnemyBase", root, 0, 0, 40, 2f), "EnnemyBase", 10).gameObject.tag = "EnnemyBase";
        GameObject player = Add("Player", root, 0, 0, 0, 0.5f);
        player.tag = "Player";
        player.AddComponent<PlayerManager>();
        player.AddComponent<Script>().rotspeed = 90f;
        player.AddComponent<Animator>();

        BuildingManager tower = Building(Add("Tower", null, 0, 0, 0, 1.5f), "Tower", 5);
        tower.rocketSpawner = Add("RocketSpawner", tower.transform, 0, 3, 0).transform;
        tower.rocketPrefab = Add("Rocket", null, 0, 0, 0, 0.5f).AddComponent<RocketManager>();
        game.buildingsPrefabs = new[] { tower.gameObject, Building(Add("Wall", null, 0, 0, 0, 1.5f), "Wall", 3).gameObject };
        GameObject spirit = Add("Spirit", null, 0, 0, 0, 0.5f);
        spirit.tag = "Spirit";
        game.spiritPrefab = spirit.AddComponent<SpiritManager>();
        game.spiritPrefab.damage = 1;
        spirit.AddComponent<NavMeshAgent>().speed = 5f;

        // Slot1 is nearer the GameManager than the base, Slot2 as near as Slot1, Slot3 farther.
        float[] xs = { 0, 10, -30 }, zs = { 10, 0, 0 };
        for (int i = 0; i < 3; i++)
        {
            SlotManager slot = Add("Slot" + (i + 1), root, xs[i], 0, zs[i], 2f).AddComponent<SlotManager>();
            slot.gameManager = game;
            slot.slotParticles = Add("Particles", slot.transform, xs[i], 0, zs[i]).AddComponent<ParticleSystem>();
            GameObject menu = Add("Menu", slot.transform, xs[i], 2, zs[i]);
            menu.AddComponent<LookAtPlayer>().playerPos = player.transform;
            Add("Tower", menu.transform, xs[i] - 1, 2, zs[i], 0.5f).AddComponent<TierPartTrigger>().myBuildingId = 0;
            Add("Wall", menu.transform, xs[i] + 1, 2, zs[i], 0.5f).AddComponent<TierPartTrigger>().myBuildingId = 1;
            menu.SetActive(false);
            slot.slotTiers[0] = menu;
        }
    }

    /// <summary>An object without a parent here is a prefab.</summary>
    static GameObject Add(string name, Transform parent, float x, float y, float z, float radius = 0f)
    {
        var g = new GameObject(name, parent == null);
        if (parent != null)
        {
            g.transform.parent = parent;
        }
        g.transform.position = new Vector3(x, y, z);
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
        building.buildingType = type;
        building.pv = pv;
        building.buildingSize = 3f;
        building.buildingBuildSpeed = 1f;
        return building;
    }
}
