/*
 * Moves a tower's rocket toward the nearest spirit found by findTarget, or else the enemy base.
 * Hitting a spirit destroys it and lowers the live count; hitting the enemy base deals one damage.
 * Either way the rocket asks its tower to fire the next rocket, then destroys itself.
 */
using UnityEngine;

public class RocketManager : MonoBehaviour
{
    private GameManager gameManager;
    public BuildingManager miBuilding;
    public Transform target;
    int rocketDamage = 1;

    void Start()
    {
        gameManager = GetComponentInParent<GameManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Collision !");
        if (other.tag == "Spirit")
        {
            Destroy(other.gameObject);
            gameManager.spiritsCount--;
            miBuilding.TowerFire();
            Destroy(gameObject);
        }
        else if (other.tag == "EnnemyBase")
        {
            other.gameObject.GetComponent<BuildingManager>().DamageBuilding(rocketDamage);
            miBuilding.TowerFire();
            Debug.Log("Tower Fire !");
            Destroy(gameObject);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // MoveTowards moves at most 5 units each frame, not scaled by frame time; when the target
        // is gone, the rocket falls back to the enemy base.
        if (target)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.position, 5f);
        }
        else
        {
            target = GameObject.FindGameObjectWithTag("EnnemyBase").transform;
            transform.position = Vector3.MoveTowards(transform.position, target.position, 5f);
        }
    }

    public void findTarget()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Spirit");

        if (enemies.Length != 0)
        {
            float distance = Vector3.Distance(gameObject.transform.position, enemies[0].transform.position);
            Transform tempTarget = enemies[0].transform;

            float[] distances = new float[enemies.Length];

            // Starting at index 0 compares enemies[0] with itself, which the strict less-than
            // leaves unchanged.
            for (int i = 0; i < distances.Length; i++)
            {
                distances[i] = Vector3.Distance(gameObject.transform.position, enemies[i].transform.position);
                if (distances[i] < distance)
                {
                    distance = distances[i];
                    tempTarget = enemies[i].transform;
                }
            }

            target = tempTarget;
        }
        else
        {
            target = GameObject.FindGameObjectWithTag("EnnemyBase").transform;
        }


    }
}
