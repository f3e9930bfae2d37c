using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance is the one already in the scene, or one made on first
/// use, and it is kept across scene loads. It does not rest on a base Awake, since the managers
/// declare their own.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A manager destroyed with its scene compares equal to null, so it is looked up again.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(T)) as T;
				if (instance == null)
				{
					GameObject obj = new GameObject(typeof(T).Name);
					instance = obj.AddComponent<T>();
				}
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}
