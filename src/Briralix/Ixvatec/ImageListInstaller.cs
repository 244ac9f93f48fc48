/*
 * Sets up the image list screen with a ScreenManager, a premium image banner built from a
 * Resources prefab at startup, and signals. The signals cover list dragging, item selection,
 * progress and screenshot updates, rating prompts and image deletion. OptionalSubscriber lets each
 * signal be fired even when nothing listens for it.
 */
using EnumsNET;
using Briralix.Extensions;
using Zenject;

namespace Briralix.Ixvatec
{
    public class ImageListInstaller : MonoInstaller<ImageListInstaller>
    {
        public override void InstallBindings()
        {
            // Without NonLazy, the ScreenManager is only constructed when something first resolves
            // it.
            Container.BindInterfacesAndSelfTo<ScreenManager>().AsSingle();

            //Common dependencies
            Container.BindInterfacesAndSelfTo<UIPremiumImageBanner>().FromComponentInNewPrefabResource(GameObjectsNamesEnum.UIPremiumImageBanner.AsString()).AsSingle().NonLazy();

            //Common signals
            Container.DeclareSignal<OnUIImageEnableSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnUIImageListEndDragSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnUIImageListStartDragSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnUIImageItemSelectSignal>().OptionalSubscriber();
            Container.DeclareSignal<ContinueColoringImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<ProgressImageUpdateSignal>().OptionalSubscriber();
            Container.DeclareSignal<ScreenshotImageUpdateSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowRateUsDialogSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnDeleteImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowDeleteImageWindowSignal>().OptionalSubscriber();
        }
    }
}
