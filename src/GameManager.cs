/*
 * Runs the spirit waves around a shared target list, seeded with the base, and a live spirit count
 * that buildings, rockets and the player lower as spirits die. Each frame it checks whether a wave
 * may start, picks the target nearest to itself, and spawns the wave over time in a coroutine.
 * When a structure falls, MajSpiritsTarget re-picks that target and redirects every existing
 * spirit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public Transform playerStartLocation;
    public GameObject[] buildingsPrefabs;

    public Transform spiritsSpawnPos;
    public List<Transform> targets = new List<Transform>();
    public Transform spawningTarget;
    public SpiritManager spiritPrefab;

    //Game logic
    int waveSize;
    public int spiritsCount;
    IEnumerator coroutine;

    // Start is called before the first frame update
    void Start()
    {
        targets.Add(GameObject.FindGameObjectWithTag("Base").transform);
    }

    // Update is called once per frame
    void Update()
    {
        // A wave starts only once a structure besides the base is a target, no spirits are alive
        // and no wave coroutine is running.
        if (targets.Count > 1 && spiritsCount <= 0 && coroutine == null)
        {
            Debug.Log("Spawning Spirits !");

            // Calcul nombre d'esprit dans la vague (+5/target)
            waveSize = targets.Count * 5;
            // Example: 3 targets give 15 spirits; 5 targets give 25, capped to 20.
            if (waveSize >= 20) // Max vague 20
            {
                waveSize = 20;
            }

            FindSpawningTarget();

            // Spirits spawn toward the target picked here, picked again when a structure falls.
            coroutine = SpawnSpiritsWave(waveSize);
            StartCoroutine(coroutine);
        }

    }

    IEnumerator SpawnSpiritsWave(int spawnNumber)
    {
        for (int i = 0; i < spawnNumber; i++)
        {
            SpiritManager newSpirit = Instantiate(spiritPrefab, spiritsSpawnPos.position, Quaternion.identity, gameObject.transform);
            newSpirit.currentTarget = spawningTarget;
            // Counted as each spirit spawns, one every 2 seconds.
            spiritsCount++;
            yield return new WaitForSeconds(2);
        }
        // Clearing the handle lets Update start the next wave once all spirits are dead.
        coroutine = null;
    }

    public void MajSpiritsTarget()
    {
        SpiritManager[] allSpirits = FindObjectsOfType<SpiritManager>();
        FindSpawningTarget();

        foreach (SpiritManager spirit in allSpirits)
        {
            spirit.FindNewTarget(targets);
        }
    }

    void FindSpawningTarget()
    {
        // Seeds the search with targets[0], so the loop starts at 1 and the list must not be
        // empty; distances 10, 4, 7 pick index 1.
        float distance = Vector3.Distance(gameObject.transform.position, targets[0].position);
        Transform tempTarget = targets[0];

        float[] distances = new float[targets.Count];

        for (int i = 1; i < distances.Length; i++)
        {
            distances[i] = Vector3.Distance(gameObject.transform.position, targets[i].position);
            if (distances[i] < distance)
            {
                distance = distances[i];
                tempTarget = targets[i];
            }
        }

        spawningTarget = tempTarget;
    }
}
