/*
 * Drives a build slot through the states Idle, Building, Build and Unbuilding. While the player
 * stands in an idle slot, its tier menu shows. Choosing a structure spawns it sunk below the slot
 * and raises it each physics step, and it activates on arrival. Leaving mid-raise sinks it back,
 * and re-entering resumes raising from its current height.
 */
using UnityEngine;

public class SlotManager : MonoBehaviour
{
    public GameManager gameManager;

    public string currentState;

    private int currentTiers;
    public GameObject[] slotTiers = new GameObject[3];

    public GameObject currentBuildingPrefab;
    private BuildingManager currentBuilding;

    public ParticleSystem slotParticles;
    private float lerpT;

    // Start is called before the first frame update
    void Start()
    {
        currentState = "Idle";
        slotParticles.Stop();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Debug.Log("Player In!");
            slotParticles.Play();
            if (currentState == "Idle")
            {
                ActionsDisplay(true);
            }
            else if (currentState == "Unbuilding")
            {
                lerpT = 0f;
                currentState = "Building";
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            Debug.Log("Player Out!");
            slotParticles.Stop();
            if (currentState == "Building")
            {
                Unbuild();
            }
            else if (currentState == "Idle")
            {
                ActionsDisplay(false);
            }
        }
    }

    private void FixedUpdate()
    {
        // Each step lerps from the current height rather than the start, so the motion eases out;
        // since Lerp clamps t, the structure reaches its end height exactly once lerpT hits 1.
        if (currentState != "Idle")
        {
            float posY = currentBuildingPrefab.transform.position.y;

            if (currentState == "Building")
            {
                currentBuildingPrefab.transform.position = new Vector3(transform.position.x, Mathf.Lerp(posY, 0, lerpT), transform.position.z);
                // Example: a build speed of 0.5 reaches 1 after about two seconds of physics
                // steps.
                lerpT += currentBuilding.buildingBuildSpeed * Time.deltaTime;
                Debug.Log(lerpT);

                if (lerpT >= 1)
                {
                    Debug.Log("Building Done !");
                    currentBuilding.activateBuilding();
                    currentState = "Build";
                }

            }
            else if (currentState == "Unbuilding")
            {
                // Sinks toward minus buildingSize; reaching it only returns the state to Idle, and
                // the structure object stays where it is.
                currentBuildingPrefab.transform.position = new Vector3(transform.position.x, Mathf.Lerp(posY, -currentBuilding.buildingSize, lerpT), transform.position.z);
                lerpT += currentBuilding.buildingBuildSpeed * Time.deltaTime;

                if (lerpT >= 1)
                {
                    Debug.Log("Building unDone !");
                    currentState = "Idle";
                }
            }
        }
    }

    void ActionsDisplay(bool mode)
    {
        slotTiers[currentTiers].gameObject.SetActive(mode);
    }

    public void Build(int buildingId)
    {
        ActionsDisplay(false);

        Vector3 buildPos = transform.position;

        currentBuildingPrefab = Instantiate(gameManager.buildingsPrefabs[buildingId], buildPos, gameObject.transform.rotation, gameObject.transform);
        currentBuilding = currentBuildingPrefab.GetComponent<BuildingManager>();
        // Translate works in the building's own axes, starting it buildingSize below the slot
        // before FixedUpdate raises it toward a height of 0.
        currentBuildingPrefab.transform.Translate(0f, -currentBuilding.buildingSize, 0f);
        Debug.Log(currentBuilding.buildingSize);

        lerpT = 0f;
        currentState = "Building";
    }

    void Unbuild()
    {
        lerpT = 0f;
        currentState = "Unbuilding";
    }
}
