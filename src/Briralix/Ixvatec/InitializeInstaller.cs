/*
 * Wires the start-up services. InitializeManager, FirebaseManager and BranchManager are built at
 * startup, while DatabaseManager and AnalyticsManager wait until they are first resolved. The IAP
 * singletons are registered from their static instances and queued for injection, and signals
 * announce when IAP, GDPR and Firebase are ready.
 */
using System;
using EnumsNET;
using Briralix.Extensions;
using Zenject;

namespace Briralix.Ixvatec
{
    public class InitializeInstaller : MonoInstaller<InitializeInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<InitializeManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<DatabaseManager>().AsSingle();
            // initialised by InitializeManager once RuntimeGameConfig has loaded
            Container.Bind(typeof(AnalyticsManager), typeof(IDisposable)).To<AnalyticsManager>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<FirebaseManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BranchManager>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<IAPManager>().FromInstance(IAPManager.Instance).AsSingle();
            Container.QueueForInject(IAPManager.Instance);
            Container.BindInterfacesAndSelfTo<IAPNativeManager>().FromInstance(IAPNativeManager.Instance).AsSingle();
            Container.QueueForInject(IAPNativeManager.Instance);


            Container.DeclareSignal<IAPInitializeSignal>().OptionalSubscriber();
            Container.DeclareSignal<GdprInitializeSignal>().OptionalSubscriber();
            Container.DeclareSignal<FirebaseInitializeSignal>().OptionalSubscriber();

            // The preference is read once, while bindings are installed, so the GDPR window prefab
            // is only built if terms were not yet accepted at that moment.
            var userAcceptTermsOfUse = UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.UserAcceptTermsOfUse);
            if (!userAcceptTermsOfUse)
            {
                Container.BindInterfacesAndSelfTo<UIGdprWindow>().FromComponentInNewPrefabResource(GameObjectsNamesEnum.UIGdprWindow.AsString()).AsSingle().NonLazy();
            }
        }
    }
}
