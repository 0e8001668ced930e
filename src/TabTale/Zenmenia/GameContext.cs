using System;
using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Binds the game's models, services, root controllers, signals and signal-to-command pairs.
	/// </summary>
	public class GameContext : Context
	{
		private GameObject mControllers;

		public GameContext(GameRoot pRoot, GameObject pControllers) : base(pRoot)
		{
			mControllers = pControllers;
		}

		protected override void mapBindings()
		{
			// Every signal is one shared instance, so listeners and dispatchers meet.
			foreach (var tSignalType in typeof(GameContext).Assembly.GetTypes().Where(t => typeof(BaseSignal).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType))
				injectionBinder.Bind(tSignalType).ToSingleton();

			injectionBinder.Bind<GameRecordStateModel>().ToSingleton();
			injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();

			injectionBinder.Bind<GameMainController>().ToValue(mControllers.AddComponent<GameMainController>());

			commandBinder.Bind<GameLoadMyStatusSignal>().To<GameLoadMyStatusCommand>();
			commandBinder.Bind<GameShowMiniStoreSignal>().To<GameShowMiniStoreCommand>();
			commandBinder.Bind<GameShowNormalStoreSignal>().To<GameShowNormalStoreCommand>();
			commandBinder.Bind<GameSceneLockMaskSignal>().To<GameSceneLockMaskCommand>();
		}
	}
}
