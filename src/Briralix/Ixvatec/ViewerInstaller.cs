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
            Container.BindInterfacesAndSelfTo<AdsManager>().FromComponentInNewPrefabResource(AdsManager.PrefabName).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIPaidBannerManager>().FromComponentInNewPrefabResource(UIPaidBannerManager.PrefabName).AsSingle().NonLazy();
            Container.Bind<UISplashScreen>().FromInstance(UISplashScreen.Instance).AsSingle();
        }
    }
}
