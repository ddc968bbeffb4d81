/*
 * Runs a dialog that counts down 30 seconds while the user picks from a list of RPE items.
 * OnDialogOpened stores the incoming "RPE" short and builds PickerItems from it. A background
 * thread polls the stopwatch and publishes TimeLeft. Tapping an item stops the stopwatch and
 * closes with that item's Value and IconColor. Reaching zero first closes with only the original
 * RPE.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Models;
using RentaVik.Consts;
using RentaVik.ViewModels;

namespace RentaVik.Dialogs.ViewModels
{
	public class RPEDialogViewModel : ViewModelBase, IDialogAware
	{
		/// <summary>
		/// Value received on open; it is echoed back unchanged when the countdown expires.
		/// </summary>
		private short RPE;
		private ObservableCollection<PickerItem> _pickerItems;
		private int _timeLeft;

		public ObservableCollection<PickerItem> PickerItems
		{
			get { return _pickerItems; }
			set { SetProperty(ref _pickerItems, value); }
		}

		public int TimeLeft
		{
			get { return _timeLeft; }
			set { SetProperty(ref _timeLeft, value); }
		}

		private Stopwatch stopWatch = new Stopwatch();
		

		public DelegateCommand<PickerItem> ItemTappedCommand { get; }


		public RPEDialogViewModel(INavigationService navigationService)
			:base(navigationService)
		{
			// The count starts at construction, before OnDialogOpened runs.
			stopWatch.Start(); // 開始計時

            // 開一個新的執行緒
            new Thread(() => {
                while (stopWatch.IsRunning)
                {
                    TimeSpan elapsedTime = stopWatch.Elapsed; // 紀錄時間
                    // Elapsed seconds are truncated, e.g. after 12.7 s TimeLeft becomes 30 - 12 =
                    // 18.
                    TimeLeft = 30 - (int)elapsedTime.TotalSeconds; // 更新倒數時間 

                    // 當倒數秒數 = 0
                    if (TimeLeft <= 0)
                    {
                        // Stopping ends the while loop, so the timeout close is requested only
                        // once.
                        stopWatch.Stop();
                        // The close is posted to the UI thread because this code runs on the
                        // background thread.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => RequestClose(new DialogParameters
                        {
                            { "RPE", RPE }
                        }));
                    }
                }
            }).Start();

			ItemTappedCommand = new DelegateCommand<PickerItem>((item) => 
			{
				try
				{
					Available = false;

					// Stopping here also ends the background loop, so a timeout close cannot
					// follow a tap.
					stopWatch.Stop();
					RequestClose(new DialogParameters
					{
						{ "RPE", item.Value },
						{ "RPEColor", item.IconColor }
					});

					Available = true;
				}
				catch(Exception e)
				{
					Acr.UserDialogs.UserDialogs.Instance.Toast(e.ToString());
					Console.WriteLine(e.ToString());
				}
			});
		}

		public event Action<IDialogParameters> RequestClose;

		public bool CanCloseDialog()
		{
			return true;
		}

		public void OnDialogClosed()
		{
		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
			RPE = parameters.GetValue<short>("RPE");
			PickerItems = CustomLists.RPEList(RPE);
		}
	}
}
