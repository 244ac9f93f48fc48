/*
 * Declares the signals of the sharing and win menus and of the coloring viewer, and binds
 * SceneLoader, which is created only when first resolved. Each signal is declared with
 * OptionalSubscriber, so any of them can be fired in a scene where nothing listens for it. The
 * container only registers these message types; the classes that fire and subscribe to them decide
 * the order and the handling.
 */
using Briralix.Ixvatec.Signals;
using Zenject;

namespace Briralix.Ixvatec
{
    public class SharingInstaller : MonoInstaller<SharingInstaller>
    {
        public override void InstallBindings()
        {
            // Menu signals come in plain and WithImage pairs, and zoom in and zoom out each have a
            // start signal and a finished signal.
            Container.DeclareSignal<ShowSharingMenuSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowWinMenuSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoominFinishedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoomoutFinishedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoominSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoomoutSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowSharingMenuWithImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowWinMenuWithImageSignal>().OptionalSubscriber();
            Container.BindInterfacesAndSelfTo<SceneLoader>().AsSingle();

            // From here on the signals cover the coloring flow: setting, using and finding
            // symbols, progress of symbols, items and the whole image, completion, saving, camera
            // zoom, and replay play, stop and finish.
            Container.DeclareSignal<InitializeAssetImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<PlayViewerTweenSignal>().OptionalSubscriber();
            Container.DeclareSignal<SetSymbolSignal>().OptionalSubscriber();
            Container.DeclareSignal<UseSymbolSignal>().OptionalSubscriber();
            Container.DeclareSignal<ActionLayerImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<OtherActionSignal>().OptionalSubscriber();
            Container.DeclareSignal<ProgressSymbolSignal>().OptionalSubscriber();
            Container.DeclareSignal<ProgressImageItemsSignal>().OptionalSubscriber();
            Container.DeclareSignal<ProgressImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<CompleteImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<GetNextSymbolSignal>().OptionalSubscriber();
            Container.DeclareSignal<FindLayerImageBySymbolSignal>().OptionalSubscriber();
            Container.DeclareSignal<StartSearchLayerImageBySymbolSignal>().OptionalSubscriber();
            Container.DeclareSignal<SaveDataSignal>().OptionalSubscriber();
            Container.DeclareSignal<CameraZoomSignal>().OptionalSubscriber();
            Container.DeclareSignal<ColoringReplayPlaySignal>().OptionalSubscriber();
            Container.DeclareSignal<ColoringReplayStopSignal>().OptionalSubscriber();
            Container.DeclareSignal<ColoringReplayFinishSignal>().OptionalSubscriber();
            // The remaining signals carry results, music unlocks, cheers, magic items, the end of
            // the viewer, windows and the scrolling banner.
            Container.DeclareSignal<PlayResultSignal>().OptionalSubscriber();
            Container.DeclareSignal<UnlockMusicSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnCheerSignal>().OptionalSubscriber();
            Container.DeclareSignal<AddMagicItemSignal>().OptionalSubscriber();
            Container.DeclareSignal<EndViewerSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnWindowSignal>().OptionalSubscriber();
            Container.DeclareSignal<ScrollBannerViewSignal>().OptionalSubscriber();
        }
    }
}
