// Stand-in for the Unity engine: scene loading, and a nav mesh agent without a nav mesh.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Set by the host: builds the named scene's objects, as the scene files would.</summary>
        public static Action<string> builder;
        internal static string active, loading;

        /// <summary>The scene is left and the named one built at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => loading = sceneName;

        public static Scene GetActiveScene() => new Scene { name = active };
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves its object straight toward the destination at its speed.</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        Vector3? destination;

        public void SetDestination(Vector3 target) => destination = target;

        void Update()
        {
            if (destination.HasValue)
            {
                transform.position = Vector3.MoveTowards(transform.position, destination.Value, speed * Time.deltaTime);
            }
        }
    }
}
