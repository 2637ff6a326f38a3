/*
 * Builds, in code, one row of the printer list on the settings page: a ViewCell holding a two-row,
 * two-column Grid with a radio button, a spacer box, a "Print Test" button and a thin separator
 * strip. LoadDataTemplate creates every element first, then sets properties, bindings and visual
 * states, and finally attaches the grid to the cell. Each element passes through Register, which
 * records where it is declared in SettingView.xaml. Markup extensions and converters that need
 * context get it from CreateServiceProvider. That context joins the elements passed in with the
 * outer objects held in parentValues.
 */
using System;
using System.Reflection;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Xamarin.Forms.Xaml.Internals;

using Syncfusion.XForms.Buttons;

using SolroNia.ViewModels;

using FormsControls.Base;
namespace SolroNia.Views{
	public partial class SettingView : global::Xamarin.Forms.ContentPage, global::FormsControls.Base.IAnimationPage {

		private sealed partial class PrinterItemTemplate
		{
			/// <summary>
			/// Outer objects of the template, appended after the per-call parents in every service
			/// provider; it must be set before LoadDataTemplate runs, since CreateServiceProvider
			/// reads its Length and a null array would throw there.
			/// </summary>
			internal object[] parentValues;

			/// <summary>
			/// Each call builds a fresh set of controls, so every list row gets its own instances,
			/// name scope and bindings; returns the finished ViewCell as object.
			/// </summary>
			internal object LoadDataTemplate() {
				// Relative or absolute URI of the markup file within the SolroNia assembly, shared
				// by every Register call for diagnostics.
				Uri source = new Uri("Views\\SettingView.xaml" + ";assembly=" + "SolroNia", UriKind.RelativeOrAbsolute);

				// All elements are created and registered up front, before any property is set, so
				// later steps can pass any of them as parents.
				ReferenceExtension tapSourceReference = Register(new ReferenceExtension(), source, 377, 77);
				BindingExtension tapCommandBinding = Register(new BindingExtension(), source, 377, 77);
				BindingExtension tapParameterBinding = Register(new BindingExtension(), source, 378, 77);
				TapGestureRecognizer tapGesture = Register(new TapGestureRecognizer(), source, 377, 54);
				RowDefinition contentRow = Register(new RowDefinition(), source, 381, 54);
				RowDefinition separatorRow = Register(new RowDefinition(), source, 382, 54);
				ColumnDefinition labelColumn = Register(new ColumnDefinition(), source, 385, 54);
				ColumnDefinition buttonColumn = Register(new ColumnDefinition(), source, 386, 54);
				BindingExtension textBinding = Register(new BindingExtension(), source, 392, 73);
				BindingExtension checkedBinding = Register(new BindingExtension(), source, 393, 73);
				Setter checkedSetter = Register(new Setter(), source, 404, 70);
				VisualState checkedState = Register(new VisualState(), source, 402, 62);
				Setter uncheckedSetter = Register(new Setter(), source, 409, 70);
				VisualState uncheckedState = Register(new VisualState(), source, 407, 62);
				VisualStateGroup commonStates = Register(new VisualStateGroup(), source, 401, 58);
				SfRadioButton radioButton = Register(new SfRadioButton(), source, 389, 50);
				BoxView boxView = Register(new BoxView(), source, 415, 50);
				StaticResourceExtension converterResource = Register(new StaticResourceExtension(), source, 418, 69);
				BindingExtension visibleBinding = Register(new BindingExtension(), source, 418, 69);
				OnPlatformExtension marginOnPlatform = Register(new OnPlatformExtension(), source, 428, 69);
				ReferenceExtension printSourceReference = Register(new ReferenceExtension(), source, 429, 69);
				BindingExtension printCommandBinding = Register(new BindingExtension(), source, 429, 69);
				BindingExtension printParameterBinding = Register(new BindingExtension(), source, 430, 69);
				SfButton printTest = Register(new SfButton(), source, 417, 50);
				StackLayout separator = Register(new StackLayout(), source, 431, 50);
				Grid grid = Register(new Grid(), source, 373, 46);
				ViewCell cell = Register(new ViewCell(), source, 372, 42);

				// The name scope is attached to the cell, so the names registered below resolve
				// per row rather than page-wide.
				NameScope nameScope = new NameScope();
				NameScope.SetNameScope(cell, nameScope);
				((INameScope)nameScope).RegisterName("radioButton", radioButton);
				// StyleId takes the registered name only when nothing has already assigned one.
				if (radioButton.StyleId == null) radioButton.StyleId = "radioButton";
				NameScope stateScope = new NameScope();
				((INameScope)stateScope).RegisterName("CommonStates", commonStates);
				((INameScope)stateScope).RegisterName("Checked", checkedState);
				((INameScope)stateScope).RegisterName("Unchecked", uncheckedState);
				((INameScope)nameScope).RegisterName("PrintTest", printTest);
				if (printTest.StyleId == null) printTest.StyleId = "PrintTest";

				// Fixed row height of 70 with no spacing, so the star row gets whatever the
				// one-unit separator row leaves, e.g. 70 - 1 = 69.
				grid.SetValue(VisualElement.HeightRequestProperty, 70.0);
				grid.SetValue(Grid.RowSpacingProperty, 0.0);
				grid.SetValue(Grid.ColumnSpacingProperty, 0.0);

				// "SettingPage" is not in the cell's own scope, so the reference service has to
				// reach it through the outer objects in parentValues.
				tapSourceReference.Name = "SettingPage";
				tapCommandBinding.Source = ((IMarkupExtension)tapSourceReference).ProvideValue(
					CreateServiceProvider(typeof(BindingExtension).GetRuntimeProperty("Source"), nameScope, 377, 77, tapCommandBinding, tapGesture, grid, cell));
				// The command is read from the page's BindingContext, not from the row item, so
				// every row shares one SelectPrinterCommand.
				tapCommandBinding.Path = "BindingContext.SelectPrinterCommand";
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, ((IMarkupExtension<BindingBase>)tapCommandBinding).ProvideValue(null));
				// No path is set on this binding, so it keeps BindingExtension's default path.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ((IMarkupExtension<BindingBase>)tapParameterBinding).ProvideValue(null));
				grid.GestureRecognizers.Add(tapGesture);

				// "*" takes the remaining space, "1" is a fixed one-unit height, and "auto" sizes
				// the button column to its content.
				contentRow.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
				grid.RowDefinitions.Add(contentRow);
				separatorRow.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("1"));
				grid.RowDefinitions.Add(separatorRow);
				labelColumn.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
				grid.ColumnDefinitions.Add(labelColumn);
				buttonColumn.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("auto"));
				grid.ColumnDefinitions.Add(buttonColumn);

				radioButton.SetValue(Grid.RowProperty, 0);
				radioButton.SetValue(Grid.ColumnProperty, 0);
				textBinding.Path = "Label";
				// Label supplies the text and Value drives IsChecked, both read from the row's
				// BindingContext.
				radioButton.SetBinding(ToggleButton.TextProperty, ((IMarkupExtension<BindingBase>)textBinding).ProvideValue(null));
				checkedBinding.Path = "Value";
				radioButton.SetBinding(ToggleButton.IsCheckedProperty, ((IMarkupExtension<BindingBase>)checkedBinding).ProvideValue(null));
				radioButton.SetValue(ToggleButton.TextColorProperty, Color.Black);
				radioButton.SetValue(ToggleButton.FontFamilyProperty, "Arial");
				radioButton.SetValue(ToggleButton.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("None"));
				// The named size "Medium" needs a service provider whose target is the radio
				// button's FontSize property, so it can be resolved for that control type.
				radioButton.SetValue(ToggleButton.FontSizeProperty, ((IExtendedTypeConverter)new FontSizeConverter()).ConvertFromInvariantString("Medium",
					CreateServiceProvider(ToggleButton.FontSizeProperty, nameScope, 397, 73, radioButton, grid, cell)));
				radioButton.SetValue(View.MarginProperty, new Thickness(15));
				radioButton.SetValue(ToggleButton.BorderWidthProperty, 3.0);

				commonStates.Name = "CommonStates";
				checkedState.Name = "Checked";
				checkedSetter.Property = ToggleButton.CheckedColorProperty;
				// The string value is overwritten at once by the Color below, so only the Color
				// reaches the setter.
				checkedSetter.Value = "#009FDE";
				checkedSetter.Value = new Color(0, 0.6235294342041016, 0.8705882430076599, 1);
				checkedState.Setters.Add(checkedSetter);
				commonStates.States.Add(checkedState);
				uncheckedState.Name = "Unchecked";
				uncheckedSetter.Property = ToggleButton.UncheckedColorProperty;
				uncheckedSetter.Value = "#009FDE";
				uncheckedSetter.Value = new Color(0, 0.6235294342041016, 0.8705882430076599, 1);
				uncheckedState.Setters.Add(uncheckedSetter);
				commonStates.States.Add(uncheckedState);
				// Both states set the same color, so the radio button keeps one color whether
				// checked or not.
				VisualStateManager.GetVisualStateGroups(radioButton).Add(commonStates);
				grid.Children.Add(radioButton);

				// The box shares cell (0,0) with the radio button and asks for a height of 10.
				boxView.SetValue(Grid.RowProperty, 0);
				boxView.SetValue(Grid.ColumnProperty, 0);
				boxView.SetValue(VisualElement.HeightRequestProperty, 10.0);
				grid.Children.Add(boxView);

				// The converter is looked up by key when ProvideValue runs, using the button, grid
				// and cell plus parentValues as the places to search.
				converterResource.Key = "CheckBoolConverter";
				visibleBinding.Converter = (IValueConverter)((IMarkupExtension)converterResource).ProvideValue(
					CreateServiceProvider(typeof(BindingExtension).GetRuntimeProperty("Converter"), nameScope, 418, 69, visibleBinding, printTest, grid, cell));
				// Visibility of the Print Test button depends on the row's Label, passed through
				// the converter.
				visibleBinding.Path = "Label";
				printTest.SetBinding(VisualElement.IsVisibleProperty, ((IMarkupExtension<BindingBase>)visibleBinding).ProvideValue(null));
				printTest.SetValue(Grid.RowProperty, 0);
				printTest.SetValue(Grid.ColumnProperty, 1);
				printTest.SetValue(VisualElement.WidthRequestProperty, 100.0);
				printTest.SetValue(VisualElement.HeightRequestProperty, 30.0);
				printTest.SetValue(SfButton.TextProperty, "Print Test");
				printTest.SetValue(SfButton.FontSizeProperty, ((IExtendedTypeConverter)new FontSizeConverter()).ConvertFromInvariantString("Medium",
					CreateServiceProvider(SfButton.FontSizeProperty, nameScope, 424, 69, printTest, grid, cell)));
				printTest.SetValue(SfButton.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
				printTest.SetValue(SfButton.BackgroundColorProperty, new Color(0.2862745225429535, 0.2823529541492462, 0.2823529541492462, 1));
				printTest.SetValue(global::Syncfusion.XForms.Border.SfBorder.CornerRadiusProperty, new Thickness(3));

				// Converted to a uniform Thickness for the Margin property: 14 on every side by
				// default, 15 on iOS.
				marginOnPlatform.Default = "14";
				marginOnPlatform.iOS = "15";
				printTest.Margin = (Thickness)((IMarkupExtension)marginOnPlatform).ProvideValue(
					CreateServiceProvider(View.MarginProperty, nameScope, 428, 69, printTest, grid, cell));

				// This is a second, separate reference to the same page, used for the button's
				// command binding.
				printSourceReference.Name = "SettingPage";
				printCommandBinding.Source = ((IMarkupExtension)printSourceReference).ProvideValue(
					CreateServiceProvider(typeof(BindingExtension).GetRuntimeProperty("Source"), nameScope, 429, 69, printCommandBinding, printTest, grid, cell));
				printCommandBinding.Path = "BindingContext.PrintTestCommand";
				printTest.SetBinding(SfButton.CommandProperty, ((IMarkupExtension<BindingBase>)printCommandBinding).ProvideValue(null));
				// Path "." passes the whole row item as the command parameter to PrintTestCommand.
				printParameterBinding.Path = ".";
				printTest.SetBinding(SfButton.CommandParameterProperty, ((IMarkupExtension<BindingBase>)printParameterBinding).ProvideValue(null));
				grid.Children.Add(printTest);

				// Row 1 spanning both columns, so the one-unit separator runs under the radio
				// button and the button alike.
				separator.SetValue(Grid.RowProperty, 1);
				separator.SetValue(Grid.ColumnSpanProperty, 2);
				separator.SetValue(VisualElement.BackgroundColorProperty, new Color(0.89411765336990356, 0.89411765336990356, 0.89411765336990356, 1));
				grid.Children.Add(separator);

				// The cell's view is set last, after the grid is fully populated.
				cell.View = grid;
				return cell;
			}

			/// <summary>
			/// Records the element's source position for visual diagnostics and returns the same
			/// instance, so each element can be created and registered in one expression.
			/// </summary>
			private static T Register<T>(T element, Uri source, int line, int column)
			{
				VisualDiagnostics.RegisterSourceInfo(element, source, line, column);
				return element;
			}

			/// <summary>
			/// Context for one markup extension or converter: the target property, the name scope,
			/// the source position, and the chain of objects that starts with the target.
			/// </summary>
			private IServiceProvider CreateServiceProvider(object targetProperty, INameScope nameScope, int line, int column, params object[] parents)
			{
				// The order is innermost first: the passed parents, then parentValues. For
				// example, two parents and three parent values give a five-slot array.
				object[] objectAndParents = new object[parents.Length + parentValues.Length];
				Array.Copy(parents, 0, objectAndParents, 0, parents.Length);
				Array.Copy(parentValues, 0, objectAndParents, parents.Length, parentValues.Length);
				// The same provider object serves both as the value target and as the reference
				// resolver used by ReferenceExtension.
				SimpleValueTargetProvider valueTarget = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);

				XamlServiceProvider provider = new XamlServiceProvider();
				provider.Add(typeof(IProvideValueTarget), valueTarget);
				provider.Add(typeof(IReferenceProvider), valueTarget);

				// Prefix-to-namespace table used by the type resolver, matching the prefixes
				// declared in the view's markup.
				XmlNamespaceResolver namespaces = new XmlNamespaceResolver();
				namespaces.Add("", "http://xamarin.com/schemas/2014/forms");
				namespaces.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
				namespaces.Add("d", "http://xamarin.com/schemas/2014/forms/design");
				namespaces.Add("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
				namespaces.Add("utility", "clr-namespace:SolroNia.Utility");
				namespaces.Add("sync", "clr-namespace:Syncfusion.ListView.XForms;assembly=Syncfusion.SfListView.XForms");
				namespaces.Add("data", "clr-namespace:Syncfusion.DataSource;assembly=Syncfusion.DataSource.Portable");
				namespaces.Add("behavior", "clr-namespace:SolroNia.Behaviors");
				namespaces.Add("buttons", "clr-namespace:Syncfusion.XForms.Buttons;assembly=Syncfusion.Buttons.XForms");
				namespaces.Add("ffimageloading", "clr-namespace:FFImageLoading.Forms;assembly=FFImageLoading.Forms");
				namespaces.Add("inputLayout", "clr-namespace:Syncfusion.XForms.TextInputLayout;assembly=Syncfusion.Core.XForms");
				namespaces.Add("local", "clr-namespace:SolroNia.ControlUI");
				// Types are resolved against the assembly that contains this template class.
				provider.Add(typeof(IXamlTypeResolver), new XamlTypeResolver(namespaces, typeof(PrinterItemTemplate).GetTypeInfo().Assembly));
				// Line info lets errors from conversion or lookup point at the markup position
				// passed in.
				provider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(line, column)));
				return provider;
			}
		}
	}
}
