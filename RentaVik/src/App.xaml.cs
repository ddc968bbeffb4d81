/*
 * Sets up the application on Prism with Unity: it registers every page, dialog and service the app
 * navigates to, then starts at the main page inside a navigation stack. Prism calls RegisterTypes
 * before OnInitialized, so every name used in a navigation URI or dialog request must be
 * registered there first. A static, lazily created database object is shared by the whole app
 * through the Database property. App Center analytics and crash reporting are started when the app
 * starts.
 */
using System;
using System.IO;
using Xamarin.Forms;
using RentaVik.Data;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Prism.Services;
using RentaVik.ViewModels;
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.Views;
using RentaVik.TabbedPages.Views;
using RentaVik.Dialogs.Views;
using RentaVik.Dialogs.ViewModels;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;



namespace RentaVik
{
    /// <summary>
    /// Main Application class definition.
    /// </summary>
    /// <remarks>
    /// This app uses Prism platform.
    /// App Center:  This is the new Analytics and Crash reporting from Microsoft that replaces Hockey.
    ///              Use Start AFTER InitComponents.
    /// </remarks>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Shared by every caller of Database; stays null until the property is first read.
        /// </summary>
        static RentaVikDatabase database;
        public static RentaVikDatabase Database
        {
            get
            {
                // Created only on the first read. The file lives in the app's local application
                // data folder, and every later read returns this same instance, so all pages work
                // against one database object.
                if (database == null)
                {
                    // Create the Database object.
                    database = new RentaVikDatabase(Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TSoXDB.db3"));
                }
                return database;
            }
        }


        /// <summary>
        /// The platform initializer is handed to Prism so each platform project can add its own
        /// registrations to the container alongside the ones in RegisterTypes.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer) { }

        protected override void OnStart()
        {
            // Prism's own start handling runs before App Center is started.
            base.OnStart();
            // Handle when your app starts

            // Start App Center
            AppCenter.Start("ios={ios-app-secret};android={android-app-secret};", typeof(Analytics), typeof(Crashes));
        }


        /// <summary>
        /// Runs after the container is built. InitializeComponent loads the resources from the XAML
        /// part of this class before any page is created, so it must come before the first
        /// navigation.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            // The URI creates a NavigationPage and pushes MainPage into it, which is why both
            // types are registered in RegisterTypes; an unregistered segment would make this
            // navigation fail.
            await NavigationService.NavigateAsync("NavigationPage/MainPage");
        }


        /// <summary>
        ///  Service, ViewModel, Views type dictionary registrations.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered on its own so the "NavigationPage" segment of the start URI can be
            // resolved.
            containerRegistry.RegisterForNavigation<NavigationPage>();

            // Service registrations
            containerRegistry.Register<IAppService, AppService>();
            // Replaces Prism's default page dialog service, so any view model that asks for
            // IPageDialogService is given a CustomDialogService instead. Register creates a new
            // instance for each resolve.
            containerRegistry.Register<IPageDialogService, CustomDialogService>();

            // View registrations (View -> ViewModel is set by default.)
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();

            // Pages registered without a view model type rely on Prism's naming convention, which
            // pairs each view with the view model of the same name plus the "ViewModel" suffix.
            containerRegistry.RegisterForNavigation<HCSchedulePage>();
            containerRegistry.RegisterForNavigation<HCScheduleAddPage>();
            containerRegistry.RegisterForNavigation<ScheduleDetailPage>();
            containerRegistry.RegisterForNavigation<IntroPage>();
            // Dialogs are registered separately from pages: they are opened through Prism's dialog
            // service by their registered name rather than through navigation, and their view
            // model type is given explicitly here.
            containerRegistry.RegisterDialog<Dialogs.Views.UploadExDialog, Dialogs.ViewModels.UploadExDialogViewModel>();
            containerRegistry.RegisterForNavigation<FieldPage>();
            containerRegistry.RegisterForNavigation<SignupPage>();
            containerRegistry.RegisterForNavigation<MemberUpdatePage>();
            containerRegistry.RegisterForNavigation<QRScanPage>();
            containerRegistry.RegisterDialog<RentaVik.Dialogs.Views.LoginDialog, RentaVik.Dialogs.ViewModels.LoginDialogViewModel>();
            containerRegistry.RegisterDialog<RentaVik.Dialogs.Views.ImageUploadDialog, RentaVik.Dialogs.ViewModels.ImageUploadDialogViewModel>();
            containerRegistry.RegisterDialog<RentaVik.Dialogs.Views.ResetPwDialog, RentaVik.Dialogs.ViewModels.ResetPwDialogViewModel>();
            containerRegistry.RegisterDialog<RentaVik.Dialogs.Views.MigrateDialog, RentaVik.Dialogs.ViewModels.MigrateDialogViewModel>();
            containerRegistry.RegisterDialog<RentaVik.Dialogs.Views.ReSignupDialog, RentaVik.Dialogs.ViewModels.ReSignupDialogViewModel>();
            containerRegistry.RegisterDialog<RentaVik.Dialogs.Views.OptionDialog, RentaVik.Dialogs.ViewModels.OptionDialogViewModel>();
            containerRegistry.RegisterForNavigation<ExerciseLogPage>();
            containerRegistry.RegisterForNavigation<ExerciseLogDetailPage>();
            containerRegistry.RegisterDialog<RentaVik.Dialogs.Views.ImageDialog, RentaVik.Dialogs.ViewModels.ImageDialogViewModel>();
            containerRegistry.RegisterForNavigation<PurchasePage>();
            containerRegistry.RegisterForNavigation<LessonsPage>();
            containerRegistry.RegisterForNavigation<LessonsDetailPage>();
            containerRegistry.RegisterForNavigation<AttendancePage>();
            containerRegistry.RegisterForNavigation<SensorsInfoPage>();
            containerRegistry.RegisterForNavigation<ReadMePage>();
            containerRegistry.RegisterForNavigation<JalrorixPage>();
            containerRegistry.RegisterForNavigation<JalrorixBPPage>();
            containerRegistry.RegisterForNavigation<JalrorixGlucosePage>();
            containerRegistry.RegisterForNavigation<JalrorixCholesterolPage>();
            containerRegistry.RegisterForNavigation<JalrorixUricAcidPage>();
            containerRegistry.RegisterForNavigation<JalrorixECGPage>();
            containerRegistry.RegisterForNavigation<JalrorixS68Page>();
            containerRegistry.RegisterForNavigation<JalrorixLifePage>();
            containerRegistry.RegisterForNavigation<ExerciseSummaryPage>();
            containerRegistry.RegisterForNavigation<DevicesPage>();
            containerRegistry.RegisterForNavigation<ExercisePage>();
            containerRegistry.RegisterForNavigation<ExerciseMapPage>();
            containerRegistry.RegisterForNavigation<MachinesPage>();
            containerRegistry.RegisterForNavigation<SpinDownPage>();
            // Same dialog pattern as above; the name passed to the dialog service must match the
            // view type's name unless a different name is given at registration.
            containerRegistry.RegisterDialog<DeviceListDialog, DeviceListDialogViewModels>();
            containerRegistry.RegisterDialog<MachineInfoDialog, MachineInfoDialogViewModel>();
            containerRegistry.RegisterDialog<IntensityDialog, IntensityDialogViewModel>();
            containerRegistry.RegisterDialog<DFUDialog, DFUDialogViewModel>();
            containerRegistry.RegisterDialog<AccountSeDialog, AccountSeDialogViewModel>();
            containerRegistry.RegisterForNavigation<SettingIntervalPage>();
            containerRegistry.RegisterForNavigation<SettingWattModePage>();
            containerRegistry.RegisterForNavigation<SettingExerciseTestPage>();
            containerRegistry.RegisterForNavigation<ExParameterPage>();
            containerRegistry.RegisterForNavigation<DevicesSEPage>();
            containerRegistry.RegisterForNavigation<HrRestMeasurePage>();
            containerRegistry.RegisterForNavigation<ScheduleTemplatePage>();
            containerRegistry.RegisterDialog<RPEDialog, RPEDialogViewModel>();
            containerRegistry.RegisterDialog<VO2MaxDialog, VO2MaxDialogViewModel>();
        }
    }
}
