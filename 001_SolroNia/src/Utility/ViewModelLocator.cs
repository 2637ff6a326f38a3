/*
 * Attached property that, once set on a view, finds the view model by naming convention, resolves
 * it from AppContainer and sets it as the view's BindingContext.
 */
using SolroNia.Bootstrap;
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace SolroNia.Utility
{
    public class ViewModelLocator
    {
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached(
                "AutoWireViewModel",
                typeof(bool),
                typeof(ViewModelLocator),
                false,
                propertyChanged: OnAutoWireViewModelChanged);

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        /// <summary>
        /// newValue is not read, so any change of the property, including to false, wires the view
        /// model.
        /// </summary>
        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            if (view == null)
            {
                return;
            }

            var viewType = view.GetType();

            if (viewType.FullName == null) return;
            // Example: SolroNia.Views.MainView becomes SolroNia.ViewModels.MainViewModel, looked
            // up in the view's own assembly.
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);

            var viewModelType = Type.GetType(viewModelName);
            // With no matching type, the BindingContext stays unchanged.
            if (viewModelType == null)
            {
                return;
            }
            // AppContainer creates the instance, so the view model's dependencies come from the
            // container.
            var viewModel = AppContainer.Resolve(viewModelType);
            ((BindableObject)view).BindingContext = viewModel;
        }
    }
}
