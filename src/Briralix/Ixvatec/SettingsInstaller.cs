/*
 * Declares the signals of the settings toggles, for hiding completed images, green mode and sync,
 * plus one for Zendesk message count updates. It binds ZendeskManager, which is created only when
 * first resolved.
 */
using EnumsNET;
using Briralix.Extensions;
using Zenject;

namespace Briralix.Ixvatec
{
    public class SettingsInstaller : MonoInstaller<SettingsInstaller>
    {
        public override void InstallBindings()
        {
            //Common signals
            Container.DeclareSignal<HideCompletedToggleSignal>().OptionalSubscriber();
            Container.DeclareSignal<GreenModeToggleSignal>().OptionalSubscriber();
            Container.DeclareSignal<SyncEnableToggleSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnZendeskMessageCountUpdateSignal>().OptionalSubscriber();

            Container.BindInterfacesAndSelfTo<ZendeskManager>().AsSingle();
        }
    }
}
