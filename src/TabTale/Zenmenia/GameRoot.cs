using UnityEngine;
using strange.extensions.context.impl;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The object made when the game starts: it holds the context and the persistent controllers
	/// across scenes.
	/// </summary>
	public class GameRoot : ContextView
	{
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			var tControllers = new GameObject("GameControllers");
			tControllers.SetActive(false);
			tControllers.transform.SetParent(transform);
			new GameContext(this, tControllers).Start();
			tControllers.SetActive(true);
		}

		private void OnDestroy()
		{
			context.OnRemove();
		}
	}
}
