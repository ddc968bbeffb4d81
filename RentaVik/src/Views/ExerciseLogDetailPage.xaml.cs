/*
 * Loads the page's XAML layout, then gives the chart hwChart a fixed palette of six matching fill
 * and stroke colors.
 */
using Newtonsoft.Json;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class ExerciseLogDetailPage : ContentPage
    {
        public ExerciseLogDetailPage()
        {
            // This must run first, because it creates hwChart from the XAML.
            InitializeComponent();
            // The first entry is fully transparent, and the blue entry has alpha 50 of 255, about
            // 20 percent opaque.
            hwChart.Palette = new ChartPalette
            {
                Entries =
                {
                    new PaletteEntry(Color.Transparent, Color.Transparent),
                    new PaletteEntry(Color.FromHex("#c3ffc8"), Color.FromHex("#c3ffc8")),
                    new PaletteEntry(Color.FromHex("#ffffc3"), Color.FromHex("#ffffc3")),
                    new PaletteEntry(Color.FromHex("#ffe1c3"), Color.FromHex("#ffe1c3")),
                    new PaletteEntry(Color.FromRgba(0,100,255,50), Color.FromRgba(0,100,255,50)),
                    new PaletteEntry(Color.Red, Color.Red),
                }
            };
        }
    }
}
