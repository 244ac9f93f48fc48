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

            Container.BindInterfacesAndSelfTo<SceneLoader>().AsSingle();
            Container.BindInterfacesAndSelfTo<ZendeskManager>().AsSingle();
            Container.DeclareSignal<AdsBannerViewSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnInterstitialClosedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnRewardedVideoLoadedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnRewardedVideoShowSignal>().OptionalSubscriber();
            Container.BindInterfacesAndSelfTo<AdsManager>().FromComponentInNewPrefabResource(AdsManager.PrefabName).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIPaidBannerManager>().FromComponentInNewPrefabResource(UIPaidBannerManager.PrefabName).AsSingle().NonLazy();
        }
    }
}
