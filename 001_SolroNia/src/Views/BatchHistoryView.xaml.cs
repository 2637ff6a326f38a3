using Autofac;
using FormsControls.Base;
using SolroNia.Control;
using SolroNia.Core;
using SQ.BLogic.Resources.Languages;
using SQ.Core.Enums;
using SolroNia.Core.Common;
using SQ.Core.Standard.Common;
using SQ.Core.Standard.Enums;
using SQ.Core.Xamarin.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.ModelViews;
using SolroNia.Core.Models;
using static SolroNia.ModelViews.BatchHistoryViewModel;

namespace SolroNia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BatchHistoryView : ContentPage, IAnimationPage
	{
		public BatchHistoryView()
		{
			InitializeComponent();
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
