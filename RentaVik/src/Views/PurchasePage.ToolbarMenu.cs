/*
 * Adds a menu button to the page's toolbar that opens an action sheet with a purchase entry and
 * three product-group entries. Picking purchase runs the purchase command of the page's bound view
 * model. Picking a group sets the selected index and runs the type filter on the shared
 * PurchasePageViewModel.Instance instead.
 */
using System;
using System.Collections.Generic;

using RentaVik.Models.Member;
using RentaVik.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasePage : ContentPage
    {
        public PurchasePage()
        {
            InitializeComponent();

            // The item is appended after InitializeComponent, so it comes after any toolbar items
            // declared in XAML.
            ToolbarItems.Add(new ToolbarItem { IconImageSource = "menu", Command = new Command(OnTappedMenu) });
        }

        private async void OnTappedMenu()
        {
            // Group labels are the localized enum names, and the switch below localizes them again
            // so that the tapped label can be matched back to its group.
            var contextActions = new List<string>() { AppResources.Purchase, AppResources.Localize(RentaVik.Models.Member.Commerce.ProductGroup.All.ToString()), AppResources.Localize(RentaVik.Models.Member.Commerce.ProductGroup.Coach.ToString()), AppResources.Localize(RentaVik.Models.Member.Commerce.ProductGroup.Weight.ToString()) };

            // No destructive button is shown; the returned value is the tapped label or the cancel
            // text.
            var action = await DisplayActionSheet(AppResources.MenuKbn, AppResources.Cancel, null, contextActions.ToArray());

            if (AppResources.Purchase == action)
            {
                // If the binding context is not a PurchasePageViewModel, choosing purchase does
                // nothing.
                if (this.BindingContext is PurchasePageViewModel vm)
                {
                    await vm.PurchaseCmd.Execute();
                }
            }
            else
            {
                switch (action)
                {
                    case var _ when action == AppResources.Localize(RentaVik.Models.Member.Commerce.ProductGroup.All.ToString()):
                        // Indexes 0–2 follow the order of the groups in the menu; for example,
                        // tapping the Coach label sets 1 and passes "Coach" to the filter.
                        PurchasePageViewModel.Instance.SelectedIndex = 0;
                        PurchasePageViewModel.Instance.TypeFilterCmd.Execute(RentaVik.Models.Member.Commerce.ProductGroup.All.ToString());
                        break;
                    case var _ when action == AppResources.Localize(RentaVik.Models.Member.Commerce.ProductGroup.Coach.ToString()):
                        PurchasePageViewModel.Instance.SelectedIndex = 1;
                        PurchasePageViewModel.Instance.TypeFilterCmd.Execute(RentaVik.Models.Member.Commerce.ProductGroup.Coach.ToString());
                        break;
                    case var _ when action == AppResources.Localize(RentaVik.Models.Member.Commerce.ProductGroup.Weight.ToString()):
                        PurchasePageViewModel.Instance.SelectedIndex = 2;
                        PurchasePageViewModel.Instance.TypeFilterCmd.Execute(RentaVik.Models.Member.Commerce.ProductGroup.Weight.ToString());
                        break;
                    // Cancel, or any other unmatched result, changes nothing.
                    default:
                        break;
                }
            }
        }
    }
}
