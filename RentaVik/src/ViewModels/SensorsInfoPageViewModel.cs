/*
 * Loads the sensor list for the field stored in Preferences under "FieldID" and exposes it as
 * SensorInfos for binding. The request starts from the constructor, behind a loading indicator,
 * after a token refresh through CommonHelper.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Services;
using Xamarin.Essentials;
using static RentaVik.Resources.AppResources;

namespace RentaVik.ViewModels
{
    public class SensorsInfoPageViewModel : ViewModelBase
    {
        IAppService _service;

        ObservableCollection<SensorInfo> _sensorInfos;
        public ObservableCollection<SensorInfo> SensorInfos
        {
            get { return _sensorInfos; }
            set { SetProperty(ref _sensorInfos, value); }
        }

        public SensorsInfoPageViewModel(INavigationService navigationService
            ,IAppService service)
            :base(navigationService)
        {
            _service = service;
            // GetSensorsInfo is async void, so construction returns before the data arrives;
            // SensorInfos is set later, and any exception is only written to the console.
            GetSensorsInfo();
        }

        public async void GetSensorsInfo()
        {           
            try
            {
                var FieldId = Preferences.Get("FieldID", "");
                using (var progressDialog = Acr.UserDialogs.UserDialogs.Instance.Loading(LoadingInfo))
                {

                    var refreshResult = await CommonHelper.RefreshTokenAsync(_service);
                    // Only a refresh result of 2 lets the request go ahead. Any other value shows
                    // FailLoading and leaves SensorInfos unchanged.
                    if (refreshResult != 2)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Toast(FailLoading);
                        return;
                    }
                    HttpResponseMessage response = await _service.GetSensorsInfoAysnc(FieldId);

                    if (response.IsSuccessStatusCode)
                    {
                        SensorInfos = JsonConvert.DeserializeObject<ObservableCollection<SensorInfo>>(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Toast(FailLoading);
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
