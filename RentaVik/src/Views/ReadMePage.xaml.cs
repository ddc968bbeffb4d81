/*
 * A Xamarin.Forms page hosting a web view, with an entry that shows each address the view starts
 * navigating to; the back button steps back through the web view's history before leaving the
 * page.
 */
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadMePage : ContentPage
    {
        public ReadMePage()
        {
            InitializeComponent();
            webView.Navigating += Webview_Navigating;
        }

        private void Webview_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url;
            urlEntry.Text = url;
        }

        protected override bool OnBackButtonPressed()
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
                urlEntry.Text = "";
                // Returning true marks the back press as handled, so the page stays open while the
                // web view steps back.
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
