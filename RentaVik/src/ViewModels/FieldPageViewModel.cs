/*
 * Lets the user choose a field from a fixed list and shows that field's logo. The chosen GroupID
 * is stored under the Preferences key "FieldID". The constructor reads it back and passes it to
 * CheckField, which sets LogoIcon, so the choice carries over between runs. Tapping a list entry
 * asks for confirmation, then saves the id, updates the logo and navigates to "MainPage".
 */
using Xamarin.Forms;
using RentaVik.Models;
using System;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using RentaVik.Resources;
using RentaVik.Views;
using Xamarin.Essentials;

namespace RentaVik.ViewModels
{
    public class FieldPageViewModel : ViewModelBase
    {
        #region ----- Properties -----
        /// <summary>
        /// Kept so that the tap command, which runs after construction, can navigate.
        /// </summary>
        private INavigationService _navigationService;
        private string _logoIcon;
        public string LogoIcon
        {
            get => _logoIcon;
            set => SetProperty(ref _logoIcon, value);
        }

        private ObservableCollection<FieldItem> _fieldItems;
        public ObservableCollection<FieldItem> FieldItems
        {
            get => _fieldItems;
            set => SetProperty(ref _fieldItems, value);
        }

        /// <summary>
        /// Built in the constructor; it receives the tapped FieldItem.
        /// </summary>
        public DelegateCommand<FieldItem> ItemTappedCmd { get; }
        #endregion

        public FieldPageViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            _navigationService = navigationService;
            // When no choice has been saved, Get returns the supplied default, which matches no
            // case in CheckField, so LogoIcon stays unset until a field is confirmed.
            var id = Preferences.Get("FieldID", "");
            CheckField(id);

            // Entries appear in this order. Image is what the list shows for each entry, while the
            // header logo comes from CheckField and is not always the same file.
            FieldItems = new ObservableCollection<FieldItem>
            {
                new FieldItem
                {
                    // GroupID "0" is the one entry the tap command treats specially: it gets its
                    // own confirmation text.
                    GroupID = "0",
                    GroupName = "個人使用",
                    Image = "RentaVik_Logo.png",
                },
                new FieldItem
                {
                    GroupID = "000601",
                    GroupName = "示範場域一",
                    Image = "RentaVik_Hansheng_Logo_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A001",
                    GroupName = "示範場域二",
                    Image = "RentaVik_Yongcui_Logo_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A002",
                    GroupName = "示範場域三",
                    Image = "LanteVio_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A003",
                    GroupName = "示範場域四",
                    Image = "DALSALIO_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A004",
                    GroupName = "示範場域五",
                    Image = "ZENRELIX_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A005",
                    GroupName = "示範場域六",
                    Image = "WELBENOR_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "0007",
                    GroupName = "示範場域七",
                    Image = "LORVORA_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "0008",
                    GroupName = "示範場域八",
                    Image = "PririLin_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A006",
                    GroupName = "示範場域九",
                    Image = "LORROREN_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A007",
                    GroupName = "示範場域十",
                    Image = "LORROREN_Banner.png",
                },
                new FieldItem
                {
                    GroupID = "A008",
                    GroupName = "示範場域十一",
                    Image = "TALLEFEN_Banner.png",
                },
                                new FieldItem
                {
                    GroupID = "A009",
                    GroupName = "示範場域十二",
                    Image = "PribeFen_Logo_Banner.png",
                },
                
            };

            //Event of field Tapped
            ItemTappedCmd = new DelegateCommand<FieldItem>(async field =>
            {
                string Msg = "";
                // Every other entry gets a message that includes its GroupName, so the user sees
                // which field is being chosen.
                if (field.GroupID == "0")
                {
                    Msg = $"確定為個人使用?";
                }
                else
                {
                    Msg = $"確定要選擇此場域({field.GroupName}?)";
                }
                // DisplayAlert returns true only for the Confirm button; Cancel or dismissal
                // yields false.
                var confirm = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, Msg, AppResources.Confirm, AppResources.Cancel);
                if (confirm)
                {
                    // The choice is saved, the logo changed and the main page shown only after
                    // the user confirms.
                    Preferences.Set("FieldID", field.GroupID);
                    CheckField(field.GroupID);
                    // Navigation starts only after the preference and LogoIcon are updated, so the
                    // new id is already stored when MainPage opens.
                    await _navigationService.NavigateAsync("MainPage");
                }
            });
        }
        /// <summary>
        /// Maps a GroupID to its logo. These ids must match the GroupID values in FieldItems, and
        /// an id with no case leaves LogoIcon unchanged. The logo here can differ from the list's
        /// Image: for "0", the list shows RentaVik_Logo.png but the logo becomes RentaVik_Logo_White.png.
        /// </summary>
        private void CheckField(string id)
        {
            switch (id)
            {
                case "0":
                    LogoIcon = "RentaVik_Logo_White.png"; 
                    break;
                case "000601":
                    LogoIcon = "RentaVik_Hansheng_Logo_Banner.png";
                    break;
                case "A001":
                    LogoIcon = "RentaVik_Yongcui_Logo_Banner.png"; 
                    break;
                case "A002":
                    // From A002 on, most entries use a _Logo file here instead of the _Banner file
                    // shown in the list.
                    LogoIcon = "LanteVio_Logo.png";
                    break;
                case "A003":
                    LogoIcon = "DALSALIO_Logo.png"; 
                    break;
                case "A004":
                    LogoIcon = "ZENRELIX_Logo.png";
                    break;
                case "A005":
                    LogoIcon = "WELBENOR_Logo.png"; 
                    break;
                case "0007":
                    LogoIcon = "LORVORA_Logo.png";
                    break;
                case "0008":
                    LogoIcon = "PririLin_Logo.png"; 
                    break;
                case "A006":
                    // A006 and A007 share both their list image and their logo.
                    LogoIcon = "LORROREN_Logo.png"; 
                    break;
                case "A007":
                    LogoIcon = "LORROREN_Logo.png";
                    break;
                case "A008":
                    LogoIcon = "TALLEFEN_Logo.png";
                    break;
                case "A009":
                    // A009 uses the same banner file for its logo as for its list entry.
                    LogoIcon = "PribeFen_Logo_Banner.png";
                    break;
               
            }
        }
    }
}
