using UnityEngine;

/// <summary>
/// The one component of type T: found in the scene, or made on its own GameObject on first use.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (!instance) instance = FindObjectOfType<T>();
            if (!instance) instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return instance;
        }
    }
}
