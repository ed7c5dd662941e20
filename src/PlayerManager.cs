/*
 * A spirit that touches the player is destroyed and taken off the live wave count, and the player
 * is sent back to the game manager's start location.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public GameManager gameManager;

    void Start()
    {
        gameManager = GetComponentInParent<GameManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Spirit")
        {
            SpiritManager ennemy = other.GetComponent<SpiritManager>();
            gameManager.spiritsCount--;
            Destroy(ennemy.gameObject);
            PlayerDeath();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void PlayerDeath()
    {
        gameObject.transform.position = gameManager.playerStartLocation.position;
    }
}
