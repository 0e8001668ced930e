/*
 * Sets up dependency injection for the game. The context is built on the root object and a shared
 * controllers object, and mapBindings fills the binders. Signals are bound as singletons by
 * reflection, and most models and services are singletons too. Several controller components are
 * added to the controllers object and bound as those exact instances. Some data classes are bound
 * so that each injection gets a new instance, and each command signal is tied to a command that
 * runs when the signal is dispatched.
 */
using System;
using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using TabTale.Analytics;
using TabTale.Publishing;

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
			var tAssemblies = new[] { typeof(GameContext).Assembly, typeof(LocationClosedSignal).Assembly };
			// Scans this assembly and the one that holds LocationClosedSignal. Abstract types and
			// open generic types are skipped because they can't be instantiated. Every other
			// concrete BaseSignal subclass, including subclasses of Signal<T>, is bound.
			foreach (var tSignalType in tAssemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(BaseSignal).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType))
				injectionBinder.Bind(tSignalType).ToSingleton();

			injectionBinder.Bind<GameData>().ToSingleton();
			injectionBinder.Bind<GameRecordStateModel>().ToSingleton();
			injectionBinder.Bind<InventoryStateModel>().ToSingleton();
			injectionBinder.Bind<ItemConfigModel>().ToSingleton();
			injectionBinder.Bind<SettingsStateModel>().ToSingleton();
			injectionBinder.Bind<SoundManager>().ToSingleton();
			injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();
			// One instance is bound under both the class and its interface, so either injection
			// gets the same object; two separate singleton bindings would make two instances.
			var tBackButtonService = new BackButtonService();
			injectionBinder.Bind<BackButtonService>().ToValue(tBackButtonService);
			injectionBinder.Bind<IBackButtonService>().ToValue(tBackButtonService);
			injectionBinder.Bind<ILocationManager>().To<LocationManager>().ToSingleton();
			injectionBinder.Bind<IAnalyticsService>().To<AnalyticsService>().ToSingleton();
			injectionBinder.Bind<IRateUsService>().To<RateUsService>().ToSingleton();
			// Billing is shared across its class and interface the same way.
			var tBillingService = new BillingService();
			injectionBinder.Bind<BillingService>().ToValue(tBillingService);
			injectionBinder.Bind<IBillingService>().ToValue(tBillingService);
			injectionBinder.Bind<IAPConfigModel>().ToSingleton();
			injectionBinder.Bind<StoreManager>().ToSingleton();
			injectionBinder.Bind<NetworkCheck>().ToSingleton();
			injectionBinder.Bind<ModelSyncService>().ToSingleton();
			injectionBinder.Bind<IRewardedAds>().To<RewardedAds>().ToSingleton();
			// Bound without ToSingleton, so each injection builds a fresh instance.
			injectionBinder.Bind<CocoUICategoryData>();
			injectionBinder.Bind<CocoAssetData>();
			injectionBinder.Bind<TallenorAssetData>();

			// The components are added at binding time, so these controllers already sit on the
			// controllers object and injections receive those very components.
			injectionBinder.Bind<GameMainController>().ToValue(mControllers.AddComponent<GameMainController>());
			injectionBinder.Bind<GamePluginManager>().ToValue(mControllers.AddComponent<GamePluginManager>());
			injectionBinder.Bind<GamePlayerDressController>().ToValue(mControllers.AddComponent<GamePlayerDressController>());
			// This one is added but not bound, so it runs on the object but can't be injected.
			mControllers.AddComponent<GameGestureEventView>();
			injectionBinder.Bind<GameMakeupController>().ToValue(mControllers.AddComponent<GameMakeupController>());
			injectionBinder.Bind<MakeupStepData>();
			injectionBinder.Bind<CocoMakeupPaintKit>();

			// Each dispatch of a bound signal creates and runs a new command, with the dispatched
			// values injected into it by type.
			commandBinder.Bind<GameLoadLevelSignal>().To<GameLoadLevelButtonCommand>();
			commandBinder.Bind<GameShowRateUsSignal>().To<GameShowRateUsCommand>();
			commandBinder.Bind<RequestDressCodesSignal>().To<RequestDressCodesCommand>();
			commandBinder.Bind<RequestGeneralLocalNotificationSignal>().To<RequestGeneralLocalNotificationCommand>();
			// Dolls dispatch this signal for each cloth item, then wait for the result signal
			// before clearing their pending list.
			commandBinder.Bind<RequestClothAssetBundleSignal>().To<RequestAssetBundleCommand>();
			commandBinder.Bind<RequestAssetIconSignal>().To<RequestAssetIconCommand>();
			commandBinder.Bind<RequestAssetMaterialSignal>().To<RequestAssetMaterialCommand>();
			commandBinder.Bind<GameLoadMyStatusSignal>().To<GameLoadMyStatusCommand>();
			commandBinder.Bind<GameShowMiniStoreSignal>().To<GameShowMiniStoreCommand>();
			commandBinder.Bind<GameShowNormalStoreSignal>().To<GameShowNormalStoreCommand>();
			commandBinder.Bind<GameSceneLockMaskSignal>().To<GameSceneLockMaskCommand>();
			commandBinder.Bind<GamePhoneMessageSignal>().To<GamePhoneMessageCommand>();
			// CreateUICategoryCommand itself dispatches CreateUICategoryItemsSignal, so building
			// the tabs chains into the next binding.
			commandBinder.Bind<CreateUICategorySignal>().To<CreateUICategoryCommand>();
			commandBinder.Bind<CreateUICategoryItemsSignal>().To<CreateUICategoryItemsCommand>();
			commandBinder.Bind<GameMakeupSetupSignal>().To<GameMakeupSetupCommand>();
			commandBinder.Bind<GameMegaMorphSignal>().To<GameMegaMorphCommand>();
			commandBinder.Bind<RequestPickImageByAlbumSignal>().To<RequestPickImageByAlbumCommand>();
			commandBinder.Bind<PhotoAlbumSaveImageSignal>().To<PhotoAlbumSaveImageCommand>();
			commandBinder.Bind<GameSpaSetupSignal>().To<GameSpaSetupCommand>();
			commandBinder.Bind<SpaCleanMainPaintSignal>().To<SpaCleanMainPaintCommand>();
		}
	}
}
