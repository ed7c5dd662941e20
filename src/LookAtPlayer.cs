using UnityEngine;

/// <summary>
/// Turns this object to face the assigned transform every frame.
/// </summary>
public class LookAtPlayer : MonoBehaviour
{
    public Transform playerPos;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(playerPos);
    }
}
