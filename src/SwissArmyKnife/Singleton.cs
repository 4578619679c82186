using UnityEngine;
using SwissArmyKnife;

namespace SwissArmyKnife
{
	/// <summary>
	/// Be aware this will not prevent a non singleton constructor
	///   such as `T myT = new T();`
	/// To prevent that, add `protected T () {}` to your singleton class.
	/// Subclass specific AwakeSingleton, Singleton part is done in Awake().
	/// 
	/// As a note, this is made as MonoBehaviour because we need Coroutines.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		/// <summary>
		/// Cached instance; it is filled lazily by Instance or by the first Awake.
		/// </summary>
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					// Lazy lookup lets callers reach the instance before its Awake has run; it
					// returns null if none exists in the scene.
					_instance = FindObjectOfType(typeof(T)) as T;
					if (_instance == null)
					{
						return null;
					}
				}

				return _instance;
			}
		}

		private void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
			}
			else if (_instance != this as T)
			{
				// Duplicates destroy their whole GameObject, so do not put other components on it
				// that must survive.
				Destroy(gameObject);
				return;
			}
			// Runs only for the surviving instance, so subclass setup happens exactly once.
			_instance.AwakeSingleton();
		}

		public virtual void AwakeSingleton() { }
	}
}
