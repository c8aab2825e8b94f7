// Stand-in for Prism.Ioc.IContainerProvider (Prism library).
namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();
    }
}
