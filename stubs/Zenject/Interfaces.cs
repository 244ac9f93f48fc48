// Stand-in for Zenject's lifecycle interfaces (Zenject DI framework): run by the contexts' kernels. IDisposable is System.IDisposable.
namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    public interface ILateDisposable
    {
        void LateDispose();
    }
}
