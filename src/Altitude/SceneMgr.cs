using System;
using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// Loads scenes in the background and tells listeners once a load is done.
	/// </summary>
	public class SceneMgr
	{
		AsyncOperation operation;
		bool isLoading;

		/// <summary>
		/// Raised from Update once the load is done, before OnScenePostLoad.
		/// </summary>
		public event Action OnSceneLoaded;

		/// <summary>
		/// Raised right after OnSceneLoaded, so its listeners see what those set up.
		/// </summary>
		public event Action OnScenePostLoad;

		public void Load(string name)
		{
			operation = Application.LoadLevelAsync(name);
			isLoading = true;
		}

		/// <summary>
		/// True from Load until the Update that raises the events.
		/// </summary>
		public bool IsLoading()
		{
			return isLoading;
		}

		public void Update()
		{
			if (!isLoading || (operation != null && !operation.isDone))
			{
				return;
			}

			isLoading = false;
			operation = null;

			if (OnSceneLoaded != null)
			{
				OnSceneLoaded();
			}

			if (OnScenePostLoad != null)
			{
				OnScenePostLoad();
			}
		}
	}
}
