/*
 * Gives each placed structure hit points and a role: once raised, it adds its slot to
 * GameManager's spirit targets, and a tower starts a chain of rockets in which each hit fires the
 * next. A spirit that touches a structure damages it and leaves the live count. At zero hit points
 * a base ends the game, and any other structure frees its slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BuildingManager : MonoBehaviour
{
    public GameManager gameManager;
    private SlotManager miSlot;
    public Transform rocketSpawner;
    public RocketManager rocketPrefab;

    public string buildingType;
    public float buildingSize;
    public float buildingBuildSpeed;
    public int pv;

    private int buildingId;
    IEnumerator coroutine;

    void Start()
    {
        // Both references come from ancestors, so the building must be instantiated beneath its
        // slot and the game manager.
        gameManager = GetComponentInParent<GameManager>();
        miSlot = GetComponentInParent<SlotManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (this.gameObject.tag != "EnnemyBase" && other.tag == "Spirit")
        {
            Debug.Log("Aie !");
            SpiritManager ennemy = other.GetComponent<SpiritManager>();
            DamageBuilding(ennemy.damage);
            gameManager.spiritsCount--;
            Destroy(other.gameObject);
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Called by the slot once raising finishes; the slot's transform, not the building's, is what
    /// DamageBuilding later removes from the list.
    /// </summary>
    public void activateBuilding()
    {
        gameManager.targets.Add(miSlot.transform);
        buildingId = gameManager.targets.Count - 1;

        if (buildingType == "Tower")
        {
            TowerFire();
        }
    }

    public void DamageBuilding(int damage)
    {
        pv -= damage;
        if (pv <= 0)
        {
            if(buildingType == "EnnemyBase")
            {
                Debug.Log("YOU WIN !!");
                SceneManager.LoadScene("YouWin");
            }
            else if(buildingType == "PlayerBase")
            {
                SceneManager.LoadScene("GameOver");
            }
            else
            {
                miSlot.currentState = "Idle";
                gameManager.targets.Remove(miSlot.transform);
            }
           
            // Runs after the target was removed, so the redirected spirits cannot choose the
            // fallen structure.
            gameManager.MajSpiritsTarget();
            Destroy(this.gameObject);
        }
    }

    public void TowerFire()
    {
        RocketManager rocket = Instantiate(rocketPrefab, rocketSpawner.position, Quaternion.identity, gameObject.transform);
        rocket.miBuilding = gameObject.GetComponent<BuildingManager>();
        rocket.findTarget();
    }

}
