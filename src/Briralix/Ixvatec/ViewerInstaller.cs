/*
 * Registers the viewer scene's services in the Zenject container as single instances, bound to
 * their interfaces and their own types. The last two are created from prefabs in Resources, named
 * by GameObjectsNamesEnum values. NonLazy makes them exist as soon as the container is built
 * rather than when first injected.
 */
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
            Container.BindInterfacesAndSelfTo<MagicController>().AsSingle();
            Container.BindInterfacesAndSelfTo<VideoRecorder>().AsSingle();
            Container.BindInterfacesAndSelfTo<UIBusterAddMenu>().FromComponentInNewPrefabResource(GameObjectsNamesEnum.UIBusterAddMenu.AsString()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIAllInDialog>().FromComponentInNewPrefabResource(GameObjectsNamesEnum.UIAllInDialog.AsString()).AsSingle().NonLazy();
        }
    }
}
