using LanteVio.Cores.Models;
using LanteVio.Cores.Models.Commands;
using LanteVio.Cores.Models.Rankers;
using Telerik.XamarinForms.ChartEngine;
using Telerik.XamarinForms.DataVisualization.Chart;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RentaVik.BLE;
using RentaVik.Models.Schedule;
using RentaVik.StorageHelpers.Helpers;
using RentaVik.StorageHelpers.Data;
using Xamarin.Essentials;
using RentaVik.PackageHelpers.Models;
using LanteVio.Cores.Helpers;

namespace RentaVik.Views
{
    public partial class ScheduleDetailPage : ContentPage
    {

    }
}
