using EnumsNET;
using Briralix.Extensions;
using Briralix.Flow;
using Zenject;

namespace Briralix.Ixvatec
{
    public class ViewerInstaller : MonoInstaller<ViewerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ViewerCameraManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ViewerManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<TutorialManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<VibroManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ScreenCaptureManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<SceneLoader>().AsSingle();
            Container.DeclareSignal<AdsBannerViewSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnInterstitialClosedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnRewardedVideoLoadedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnRewardedVideoShowSignal>().OptionalSubscriber();
            Container.BindInterfacesAndSelfTo<AdsManager>().FromComponentInNewPrefabResource(AdsManager.PrefabName).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIPaidBannerManager>().FromComponentInNewPrefabResource(UIPaidBannerManager.PrefabName).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MagicController>().AsSingle();
            Container.BindInterfacesAndSelfTo<VideoRecorder>().AsSingle();
            Container.BindInterfacesAndSelfTo<UIBusterAddMenu>().FromComponentInNewPrefabResource(GameObjectsNamesEnum.UIBusterAddMenu.AsString()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIAllInDialog>().FromComponentInNewPrefabResource(GameObjectsNamesEnum.UIAllInDialog.AsString()).AsSingle().NonLazy();
        }
    }
}
