using System;
using System.Reflection;
using Autofac;
using SolroNia.Contracts.General;
using SolroNia.Services.General;
using SolroNia.ViewModels.Base;

namespace SolroNia.Bootstrap
{
    /// <summary>
    /// The app's Autofac container: the navigation and dialog services, and every view model,
    /// which the ViewModelLocator and the navigation service resolve by type.
    /// </summary>
    public static class AppContainer
    {
        private static IContainer _container;

        public static void RegisterDependencies()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();
            builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
            builder.RegisterAssemblyTypes(typeof(AppContainer).GetTypeInfo().Assembly)
                .Where(type => type.IsSubclassOf(typeof(ViewModelBase)));
            _container = builder.Build();
        }

        public static T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        public static object Resolve(Type type)
        {
            return _container.Resolve(type);
        }
    }
}
