/*
 * Builds the page's XAML controls, then subscribes its appearing and disappearing handlers.
 */
using Xamarin.Forms;

using RentaVik.ViewModels;
using RentaVik.Models;

namespace RentaVik.Views
{
	public partial class ExercisePage : ContentPage
    {
		public ExercisePage ()
		{
			InitializeComponent ();

            // Subscribed once per page instance, in the constructor.
            MyOnAppearing += OnAppearing;
            MyOnDisappearing += OnDisappearing;
        }
    }
}
