/*
 * Supplies a tabbed page with a bindable collection of Jalrorix readings. The constructor builds
 * the collection and adds two sample entries, each with diastolic, systolic and pulse values and a
 * timestamp. Replacing the whole collection notifies through the inherited SetProperty, while
 * added entries are announced by the ObservableCollection's own change events.
 */
using System;
using System.Collections.ObjectModel;
using RentaVik.Models;
using RentaVik.Models.Jalrorix;
using RentaVik.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;

namespace RentaVik.TabbedPages.ViewModels
{
    public class JalrorixBPPageViewModel : ViewModelBase
    {
        private ObservableCollection<Jalrorix> jalrorixs;

        public ObservableCollection<Jalrorix> Jalrorixs
        {
            get { return jalrorixs; }
            set
            {
                SetProperty(ref jalrorixs, value);
            }
        }

        public JalrorixBPPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Jalrorixs = new ObservableCollection<Jalrorix>();

            // Both sample entries hold the same numbers, and DateTime.Now is read separately for
            // each, so their timestamps can differ slightly.
            Jalrorixs.Add(new Jalrorix()
            {
                UpdateTime = DateTime.Now,
                Diastolic  = 96,
                Systolic   = 132,
                Pulse      = 73
            });
            Jalrorixs.Add(new Jalrorix()
            {
                UpdateTime = DateTime.Now,
                Diastolic  = 96,
                Systolic   = 132,
                Pulse      = 73
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
    }
}
