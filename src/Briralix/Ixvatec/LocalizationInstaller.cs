/*
 * Exposes the existing LocalizationWrapper singleton only through ILocalizationWrapper and queues
 * it so its injected members get filled. It also builds one LocalizationManager as a plain object
 * at startup.
 */
using Briralix.Localization;
using Briralix.Ixvatec.Localization;
using Zenject;

namespace Briralix.Ixvatec
{
    public class LocalizationInstaller : MonoInstaller<LocalizationInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<ILocalizationWrapper>().FromInstance(LocalizationWrapper.Instance).AsSingle().NonLazy();
            Container.QueueForInject(LocalizationWrapper.Instance);

            Container.Bind<LocalizationManager>().FromNew().AsSingle().NonLazy();
        }
    }
}
