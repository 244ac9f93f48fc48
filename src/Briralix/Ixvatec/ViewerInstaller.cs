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
            Container.Bind<UISplashScreen>().FromInstance(UISplashScreen.Instance).AsSingle();
        }
    }
}
