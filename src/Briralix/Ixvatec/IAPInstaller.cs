/*
 * Registers the purchase and ads services for a scene. The existing IAPManager and
 * IAPNativeManager singletons are bound, along with a subscription result banner, an AdsManager
 * and a paid banner manager. The purchase and ad signals these classes exchange through the signal
 * bus are declared here too.
 */
using EnumsNET;
using Briralix.Extensions;
using UnityEngine.Purchasing;
using Zenject;

namespace Briralix.Ixvatec
{
    public class IAPInstaller : MonoInstaller<IAPInstaller>
    {
        public override void InstallBindings()
        {
            // FromInstance reuses the existing static instance instead of creating one, and
            // Zenject does not inject into such an instance on its own. QueueForInject makes the
            // container fill the instance's injected members during initialization.
            Container.BindInterfacesAndSelfTo<IAPManager>().FromInstance(IAPManager.Instance).AsSingle();
            Container.QueueForInject(IAPManager.Instance);
            Container.BindInterfacesAndSelfTo<IAPNativeManager>().FromInstance(IAPNativeManager.Instance).AsSingle();
            Container.QueueForInject(IAPNativeManager.Instance);


            // An existing banner is reused so a second copy isn't made. Only when none exists is
            // the prefab loaded from Resources, under the name taken from GameObjectsNamesEnum,
            // and NonLazy builds it at startup.
            if (UISubscriptionResultBanner.Instance != null)
            {
                Container.BindInterfacesAndSelfTo<UISubscriptionResultBanner>().FromInstance(UISubscriptionResultBanner.Instance).AsSingle();
                Container.QueueForInject(UISubscriptionResultBanner.Instance);
            }
            else
            {
                //Bind to UI
                Container.BindInterfacesAndSelfTo<UISubscriptionResultBanner>().FromComponentInNewPrefabResource(GameObjectsNamesEnum.UISubscriptionResultBanner.AsString()).AsSingle().NonLazy();
            }

            //Common signals
            Container.DeclareSignal<OnBuySubscriptionSuccessfulSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnBuySubscriptionSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnBuySubscriptionErrorSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnBuySubscriptionCancelSignal>().OptionalSubscriber();
            Container.DeclareSignal<IAPInitializeSignal>().OptionalSubscriber();

            Container.DeclareSignal<AdsBannerViewSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnInterstitialClosedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnRewardedVideoLoadedSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnRewardedVideoShowSignal>().OptionalSubscriber();
            Container.BindInterfacesAndSelfTo<AdsManager>().FromComponentInNewPrefabResource(AdsManager.PrefabName).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIPaidBannerManager>().FromComponentInNewPrefabResource(UIPaidBannerManager.PrefabName).AsSingle().NonLazy();
        }
    }
}
