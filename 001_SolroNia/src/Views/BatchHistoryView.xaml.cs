using System;
using Autofac;
using FormsControls.Base;
using SolroNia.Utility.Logs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SolroNia.ModelViews.BatchHistoryViewModel;

namespace SolroNia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BatchHistoryView : ContentPage, IAnimationPage
	{
		public BatchHistoryView()
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				MireTraOderLogger.Error("Ctor on BatchHistoryView", ex);
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		/// <summary>
		/// Returning true marks the hardware back press as handled, so the back button never pops
		/// this page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}

		/// <summary>
		/// A new slide animation instance is built on every read of this property.
		/// </summary>
		public IPageAnimation PageAnimation => new FormsControls.Base.SlidePageAnimation()
		{
			Duration = default(AnimationDuration),
			Subtype = AnimationSubtype.Default
		};

		/// <summary>
		/// Both animation callbacks are required by IAnimationPage and deliberately do nothing.
		/// </summary>
		public void OnAnimationFinished(bool isPopAnimation)
		{
		}

		public void OnAnimationStarted(bool isPopAnimation)
		{
		}
	}

}
