using UnityEngine;

namespace NativeComm.core
{
	/// <summary>
	/// Tells the core when the app goes to the background and when it comes back. The engine
	/// sends OnApplicationPause(false) once the object has woken, so the core starts live.
	/// </summary>
	public class ThreadBehaviour : MonoBehaviour
	{
		private static ThreadBehaviour instance;
		private static BaseCore core;

		public static void init(BaseCore baseCore)
		{
			// Set before the object is made, since the engine calls it as soon as it wakes.
			core = baseCore;
			if (instance == null)
			{
				GameObject go = new GameObject("ThreadBehaviour");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<ThreadBehaviour>();
			}
		}

		void OnApplicationPause(bool paused)
		{
			core.setActiveState(!paused);
		}
	}
}
