// Stand-in for Prism.Ioc.IContainerRegistry (Prism library).
namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterInstance<TInterface>(TInterface instance) where TInterface : notnull;

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        /// <summary>
        /// Registers a dialog view, shown with its view model as DataContext, under name.
        /// </summary>
        void RegisterDialog<TView, TViewModel>(string name);
    }
}
