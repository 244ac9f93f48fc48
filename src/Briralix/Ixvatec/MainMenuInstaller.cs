/*
 * Declares the main menu's signals, for unlocked-image checks, news, cloud sync start and finish,
 * tab navigation, daily rewards and library scrolling. It also creates UserReportingScript and
 * CloudHandler, each on its own new GameObject.
 */
using Briralix.CloudHelper;
using Zenject;

namespace Briralix.Ixvatec
{
    public class MainMenuInstaller : MonoInstaller<MainMenuInstaller>
    {
        public override void InstallBindings()
        {
            //Common signals
            Container.DeclareSignal<CheckUnlockedImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<ReadNewsSignal>().OptionalSubscriber();
            Container.DeclareSignal<SyncStartSignal>().OptionalSubscriber();
            Container.DeclareSignal<SyncFinishSignal>().OptionalSubscriber();
            Container.DeclareSignal<OpenMainTabPageSignal>().OptionalSubscriber();
            Container.DeclareSignal<CheckDailyRewardSignal>().OptionalSubscriber();
            Container.DeclareSignal<ActivateLibraryScrollRectSignal>().OptionalSubscriber();

            // NonLazy makes both components exist as soon as the container starts, not on first
            // resolve.
            Container.BindInterfacesAndSelfTo<UserReportingScript>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CloudHandler>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
        }
    }
}
