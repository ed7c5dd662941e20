using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Title screen; any key or button held loads the main scene.
/// </summary>
public class StartGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.anyKey)
        {
            SceneManager.LoadScene("MainScene");
        }
    }
}
