/*
 * Maps the page's schedule edit and delete actions to commands on a DevicesSEPageViewModel, each
 * returned with a true flag. Matching parameter methods pass the view model itself as the command
 * argument.
 */
using Prism.Ioc;
using Prism.Services.Dialogs;
using Telerik.XamarinForms.Common.Data;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using RentaVik.ViewModels;
using RentaVik.Models;
using Xamarin.CommunityToolkit.ObjectModel;
namespace RentaVik.Views
{
    public partial class DevicesSEPage
    {
        //Schedule Related Class
        private (ICommand, bool) ScheduleSelectCmds(DevicesSEPageViewModel c)
        {
            // The type test fails only for null, which yields default: a null command and false.
            if (c is DevicesSEPageViewModel a)
            {
                return (a.EditScheduleCmd, true);
            }
            else
                return default;

        }

        /// <summary>
        /// The command receives the same view model that supplied it.
        /// </summary>
        private object ScheduleSelectCmdsParameter(DevicesSEPageViewModel b) =>
            b;

        private (ICommand, bool) ScheduleDeleteCmds(DevicesSEPageViewModel c)
        {
            // Same null rule as the edit lookup.
            if (c is DevicesSEPageViewModel a)
            {
                return (a.DeleteScheduleCmd, true);
            }
            else
                return default;
        }

        private object ScheduleDeleteCmdsParameter(DevicesSEPageViewModel b) =>
                b;

  
    }
}
