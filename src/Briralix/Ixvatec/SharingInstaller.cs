using Briralix.Ixvatec.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class SharingInstaller : MonoInstaller<SharingInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ShowSharingMenuSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowWinMenuSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoominFinishedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoomoutFinishedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoominSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnSharingZoomoutSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowSharingMenuWithImageSignal>().OptionalSubscriber();
            Container.DeclareSignal<ShowWinMenuWithImageSignal>().OptionalSubscriber();
        }
    }
}
