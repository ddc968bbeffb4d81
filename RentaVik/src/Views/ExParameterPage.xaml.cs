/*
 * Code-behind for a page where each of two buttons shows or hides its own list by flipping that
 * list's visibility.
 */
using System;
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class ExParameterPage : ContentPage
    {
        public ExParameterPage()
        {
            // Builds the XAML-declared controls, including both lists, before any click handler
            // can reach them.
            InitializeComponent();
        }

        /// <summary>
        /// Every click inverts the current state, so repeated clicks alternate between shown and
        /// hidden.
        /// </summary>
        private void BtnSavedOC_Clicked(object sender, EventArgs e)
        {
            // Hidden OpenClose
            this.ListSaved.IsVisible = this.ListSaved.IsVisible ? false : true;
        }

        private void BtnHistoryOC_Clicked(object sender, EventArgs e)
        {
            // Hidden OpenClose
            this.ListHistroy.IsVisible = this.ListHistroy.IsVisible ? false : true;
        }
    }
}
