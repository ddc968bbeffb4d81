/*
 * Loads the user's purchases from the app service, keeps the full list and exposes a filtered copy
 * in Purchases for the page to bind to. The constructor reads the saved group id and starts the
 * load, which refreshes the token, downloads and reverses the list, then derives the group labels
 * and the hashtag. Every rebuild combines two filters: the group id, and a type index chosen
 * through TypeFilterCmd. ShowFieldList changes the group, saves it and re-runs TypeFilter with the
 * current index, while tapping a menu type 1 item lists its approval times in an action sheet.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RentaVik.Helpers;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;

namespace RentaVik.ViewModels
{
    public class PurchasePageViewModel : ViewModelBase
    {
        private IAppService _service;
        private IPageDialogService _pageDialogService;
        /// <summary>
        /// Full downloaded list in reversed order. It is never filtered itself, so each filter
        /// change rebuilds Purchases from it, and it stays null until the first successful load.
        /// </summary>
        private ObservableCollection<Purchase> PurchasesOrigin;
        /// <summary>
        /// Action-sheet labels in the form "id. name", with the All resource text inserted at index
        /// 0.
        /// </summary>
        private List<string> Groups;
        /// <summary>
        /// An empty string means no group filter; otherwise items must match it exactly. It is
        /// stored under the "GroupID" preference key.
        /// </summary>
        private string GroupID;
        private string _hashTag = "";

        private bool _noPusrchases;
        public bool NoPusrchases
        {
            get => _noPusrchases;
            set => SetProperty(ref _noPusrchases, value);
        }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        public string HashTag
        {
            get => _hashTag;
            set => SetProperty(ref _hashTag, value);
        }

        private ObservableCollection<Purchase> _purchases;
        public ObservableCollection<Purchase> Purchases
        {
            get => _purchases;
            set => SetProperty(ref _purchases, value);
        }

        public DelegateCommand<string> TypeFilterCmd { get; }
        public DelegateCommand SelectGroupCmd { get; }
        public DelegateCommand<Purchase> ItemTappedCmd { get; }

        public PurchasePageViewModel(INavigationService navigationService,
            IAppService service,
            IPageDialogService pageDialogService)
            : base(navigationService)
        {

            _service = service;
            _pageDialogService = pageDialogService;

            // Restores the group saved by ShowFieldList, so the page opens with the last chosen
            // group applied.
            GroupID = Preferences.Get("GroupID", "");
            // GetPusrchases is async void, so the constructor does not wait for it and the
            // collections fill in later.
            GetPusrchases();
            TypeFilterCmd = new DelegateCommand<string>((index) =>
            {
                // Ignores type taps that arrive before the first load has set PurchasesOrigin.
                if (PurchasesOrigin == null)
                {
                    return;
                }
                // The command parameter must be a numeric string such as "2", because int.Parse
                // throws on anything else.
                SelectedIndex = int.Parse(index);
                TypeFilter(SelectedIndex);
            });
            SelectGroupCmd = new DelegateCommand(() =>
            {
                ShowFieldList();
            });
            ItemTappedCmd = new DelegateCommand<Purchase>(async (purchase) =>
            {
                // Approval history applies only to menu type 1, so taps on other items do nothing.
                if (purchase.MenuType != 1)
                {
                    return;
                }
                if (purchase.ApprovalCount == 0)
                {
                    UserDialogs.Instance.Toast(AppResources.NoApprovalInfo);
                    return;
                }
                // Each approval's completion date becomes one button label, in 24-hour time to the
                // second.
                var source = purchase.Approval.Select(m => m.CompletionDate.ToString("yyyy-MM-dd HH:mm:ss"))
                .ToList();
                var btnNames = source.ToArray();
                var selectItem = await _pageDialogService.DisplayActionSheetAsync(AppResources.ApprovalHistory, null, null, btnNames);
            });
        }

        public async void GetPusrchases()
        {


            try
            {
                // The loading dialog is disposed when the try block is left, including on the
                // early returns below.
                using var loading = UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true);
                var refresh_ret = await CommonHelper.RefreshTokenAsync(_service);
                // Only a result of 2 lets loading continue; any other value shows a toast and
                // leaves the lists as they were.
                if (refresh_ret != 2)
                {
                    UserDialogs.Instance.Toast(AppResources.FailLoading);
                    return;
                }

                var response = await _service.GetPurchasesAysnc();
                if (response.IsSuccessStatusCode)
                {
                    var purchases = JsonConvert.DeserializeObject<List<Purchase>>(await response.Content.ReadAsStringAsync());

                    var newPurchases = new ObservableCollection<Purchase>(purchases);
                    // Reversing the server order makes the last item received appear first.
                    PurchasesOrigin = new ObservableCollection<Purchase>(newPurchases.Reverse());

                    Purchases = new ObservableCollection<Purchase>(PurchasesOrigin.Where(item => (string.IsNullOrEmpty(GroupID) || item.GroupId == GroupID)));
                    // These labels come from the group-filtered list, so with a saved group id the
                    // sheet offers only that group and All.
                    Groups = Purchases.Select(x => x.GroupId + ". " + x.GroupName).Distinct().ToList();
                    Groups.Insert(0, AppResources.All);
                    // Finds the label for the current id and takes the name after ". ". With
                    // GroupID "1", "1. North" matches but "12. South" does not, because the prefix
                    // tested is "1.", which gives "#North". With no match, the All text is used.
                    HashTag = "#" + (Groups.FirstOrDefault(g => g.StartsWith(GroupID + "."))?.Split(new string[] { ". " }, StringSplitOptions.None)[1] ?? AppResources.All);
                    // Uses the unfiltered server count, not how many items the group filter left.
                    if (purchases.Count == 0)
                    {
                        NoPusrchases = true;
                    }
                    else
                    {
                        NoPusrchases = false;
                    }
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.FailLoading);
                    return;
                }
            }
            catch (Exception e)
            {
                // Failures from the token refresh, the request or the JSON parsing end here and
                // are only logged.
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Rebuilds Purchases from PurchasesOrigin, always applying the group filter first; indexes
        /// 1, 2 and 3 then keep only menu types 0, 1 and 2. Any other index leaves Purchases
        /// unchanged.
        /// </summary>
        public void TypeFilter(int index)
        {
            switch (index)
            {
                case 0: // 全部
                    Purchases = new ObservableCollection<Purchase>(PurchasesOrigin.Where(x => (string.IsNullOrEmpty(GroupID) || x.GroupId == GroupID)));
                    break;
                case 1:
                    Purchases = new ObservableCollection<Purchase>(PurchasesOrigin.Where(x => (string.IsNullOrEmpty(GroupID) || x.GroupId == GroupID))
                                                                                   .Where(x => x.MenuType == 0).ToList());
                    break;
                case 2:
                    Purchases = new ObservableCollection<Purchase>(PurchasesOrigin.Where(x => (string.IsNullOrEmpty(GroupID) || x.GroupId == GroupID))
                                                                                   .Where(x => x.MenuType == 1).ToList());
                    break;
                case 3:
                    Purchases = new ObservableCollection<Purchase>(PurchasesOrigin.Where(x => (string.IsNullOrEmpty(GroupID) || x.GroupId == GroupID))
                                                                                   .Where(x => x.MenuType == 2).ToList());
                    break;
            }
        }


        /// <summary>
        /// Lets the user pick a group label, then updates GroupID, the hashtag, the saved
        /// preference and the list.
        /// </summary>
        public async void ShowFieldList()
        {
            try
            {
                if (Groups.Count == 0)
                {
                    UserDialogs.Instance.Toast(AppResources.NoPurchaseRemind);
                    return;
                }

                var source = Groups;
                var btnNames = source.ToArray();
                var selectItem = await _pageDialogService.DisplayActionSheetAsync(AppResources.SelectGroupInfo, null, AppResources.Cancel, btnNames);
                // Null or Cancel leaves the current group untouched.
                if (selectItem != null && !selectItem.Equals(AppResources.Cancel))
                {
                    if (selectItem == AppResources.All)
                    {
                        GroupID = "";
                    }
                    else
                    {
                        // Takes the id before the first '.', so "12. South" gives "12".
                        GroupID = selectItem.Substring(0, selectItem.IndexOf('.'));
                    }
                    HashTag = "#" + (Groups.FirstOrDefault(g => g.StartsWith(GroupID + "."))?.Split(new string[] { ". " }, StringSplitOptions.None)[1] ?? AppResources.All);
                    Preferences.Set("GroupID", GroupID);
                    // Re-applies the current type filter so that both filters reflect the new
                    // group.
                    TypeFilter(SelectedIndex);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
