/*
 * Binds the app-wide services: coroutine and MonoBehaviour helpers, runtime config, internet,
 * fonts, textures, storage, files, back button, native popups, splash screen and audio. It also
 * declares the signals that play and stop audio clips.
 */
using Zenject;

namespace Briralix.Ixvatec
{   
    public class ProjectInstaller : MonoInstaller<ProjectInstaller>
    {
        public override void InstallBindings()
        {
            // Component-based helpers each get their own new GameObject. Bindings marked NonLazy,
            // including RuntimeGameConfig, are created at startup, while the rest are only built
            // when first resolved.
            Container.BindInterfacesAndSelfTo<MonoBehaviourManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CoroutineManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<GlobalCoroutineManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<NativePopupManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<RuntimeGameConfig>().FromNew().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<InternetManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<FontsManager>().FromNew().AsSingle();
            Container.BindInterfacesAndSelfTo<TexturesManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<StorageManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<FileManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<BackButtonManager>().AsSingle();
            // The splash screen is instantiated from the Resources prefab named by
            // UISplashScreen.PrefabName.
            Container.BindInterfacesAndSelfTo<UISplashScreen>().FromComponentInNewPrefabResource(UISplashScreen.PrefabName).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<AudioManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.DeclareSignal<OnPlayAudioClipSignal>().OptionalSubscriber();
            Container.DeclareSignal<OnStopAudioClipSignal>().OptionalSubscriber();


        }
    }
}
