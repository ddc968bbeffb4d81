/*
 * Base view model shared by the app's pages. It provides bindable Title and Available properties,
 * empty Prism lifecycle hooks for subclasses to override, and navigation shortcuts. It also holds
 * Bluetooth helpers that read stored device ids from Preferences. SetBLEAdapter copies those ids
 * into public Guid fields. The GetConnect methods look the ids up among the adapter's currently
 * connected devices. StartCharaUpdate and StopCharaUpdate pair handler subscription with starting
 * or stopping notifications.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.LocalNotification;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using RentaVik.Resources;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions;
using System.Linq;
using Acr.UserDialogs;

namespace RentaVik.ViewModels
{
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, INavigatedAware, IDestructible
    {
        protected INavigationService NavigationService { get; private set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        private bool _available = true;

        public bool Available
        {
            get { return _available; }
            set { SetProperty(ref _available, value); }
        }

        /// <summary>
        /// Filled by SetBLEAdapter; each field stays Guid.Empty when its preference is missing.
        /// </summary>
        public Guid machineGuid;
        public Guid hrdGuid;
        public Guid cscdGuid;

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// Uses the fixed id 100 and fixed text, and repeats daily at the time given by dateTime.
        /// </summary>
        public void SetNotification(DateTime dateTime)
        {
            var notification = new NotificationRequest
            {
                NotificationId = 100,
                Title = "運動通知",
                Description = "您設定的運動時間到了",
                ReturningData = "Dummy data",//返回的数据，用于点击通知打开APP的时候，获取数据
                Schedule =       //设置提醒
                {
                    NotifyTime = dateTime,//Schedule提醒时间
                    RepeatType = NotificationRepeat.Daily //提醒方式为每天
                }
            };

            NotificationCenter.Current.Show(notification);
        }

        public virtual void SetBLEAdapter()
        {
            // Guid.Parse throws FormatException if a stored value is malformed, and nothing here
            // catches it.
            var machineid = Preferences.Get("MachineGuid", "");
            if (!string.IsNullOrEmpty(machineid))
            {
                machineGuid = Guid.Parse(machineid);
            }

            var hrdid = Preferences.Get("HRDGuid", "");
            if (!string.IsNullOrEmpty(hrdid))
            {
                hrdGuid = Guid.Parse(hrdid);
            }

            var cscdid = Preferences.Get("CSCDGuid", "");
            if (!string.IsNullOrEmpty(cscdid))
            {
                cscdGuid = Guid.Parse(cscdid);
            }
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
        }

        /// <summary>
        /// async void: callers cannot await completion or catch navigation failures.
        /// </summary>
        public virtual async void NaviToPage(string page)
        {
            await NavigationService.NavigateAsync(page);
        }

        public virtual async void NaviToPageWithParam(string page, NavigationParameters datas)
        {
            await NavigationService.NavigateAsync(page, datas);
        }

        public async Task StartCharaUpdate(ICharacteristic characteristic, EventHandler<CharacteristicUpdatedEventArgs> eventHandler)
        {
            try
            {
                // Removing before adding keeps repeated calls from registering the handler twice;
                // removing a handler that is not attached has no effect.
                characteristic.ValueUpdated -= eventHandler;
                characteristic.ValueUpdated += eventHandler;
                await characteristic.StartUpdatesAsync();
            }
            catch (Exception ex)
            {
                // Failures are shown in an alert and not rethrown, so callers carry on as if
                // updates had started.
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
        }

        public async Task StopCharaUpdate(ICharacteristic characteristic, EventHandler<CharacteristicUpdatedEventArgs> eventHandler)
        {
            try
            {
                // Unsubscribing first means no notification is handled once stopping begins, even
                // if StopUpdatesAsync then fails.
                characteristic.ValueUpdated -= eventHandler;
                await characteristic.StopUpdatesAsync();
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Reads the preference again rather than the machineGuid field, so it works without
        /// SetBLEAdapter. It returns the first connected device with that id, or null when none
        /// matches or no id is stored.
        /// </summary>
        public IDevice GetConnectMachine()
        {
            var adapter = CrossBluetoothLE.Current.Adapter;
            var machineGuid = Preferences.Get("MachineGuid", "");
            if (!string.IsNullOrEmpty(machineGuid))
            {
                // Guid.Parse runs once per connected device checked, so a malformed stored id
                // throws only when at least one device is connected.
                return adapter.ConnectedDevices.Where(x => x.Id.Equals(Guid.Parse(machineGuid))).FirstOrDefault();
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Same lookup as GetConnectMachine, keyed by the stored HRDGuid preference.
        /// </summary>
        public IDevice GetConnectHRD()
        {
            var adapter = CrossBluetoothLE.Current.Adapter;
            var hrdGuid = Preferences.Get("HRDGuid", "");
            if (!string.IsNullOrEmpty(hrdGuid))
            {
                return adapter.ConnectedDevices.Where(x => x.Id.Equals(Guid.Parse(hrdGuid))).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetConnectMachine, keyed by the stored CSCDGuid preference.
        /// </summary>
        public IDevice GetConnectCSCD()
        {
            var adapter = CrossBluetoothLE.Current.Adapter;
            var cscdGuid = Preferences.Get("CSCDGuid", "");
            if (!string.IsNullOrEmpty(cscdGuid))
            {
                return adapter.ConnectedDevices.Where(x => x.Id.Equals(Guid.Parse(cscdGuid))).FirstOrDefault();
            }
            return null;
        }
    }
}
