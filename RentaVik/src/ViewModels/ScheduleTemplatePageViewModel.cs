/*
 * Shows the workout templates available for the selected machine and turns a tapped template into
 * a concrete program for a schedule item. Initialize copies the schedule item, machine, member and
 * schedule type from the navigation parameters and starts loading templates, and each loaded
 * template then gets a chart string built from its steps. When a template is tapped, its H/M/L
 * step levels are mapped to numbers taken from the machine's comma-separated Speed, Incline or
 * Load lists. The result is serialized as JSON into the schedule item, and the same four values
 * are passed on to ScheduleDetailPage. The low byte of Machine.DeviceID decides throughout whether
 * the speed and incline fields or the load field are used.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using RentaVik.Helpers;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;

namespace RentaVik.ViewModels
{
    public class ScheduleTemplatePageViewModel:ViewModelBase
    {
		INavigationService _navigationService;
		IAppService _service;
        Member member;
		ScheduleItem _scheduleItem;
		string ScheduleType;

		public ScheduleItem ScheduleItem
		{
			get { return _scheduleItem; }
			set { SetProperty(ref _scheduleItem, value); }
		}

		MachineModel _machine;
		/// <summary>
		/// These start with four entries each, but ItemTapped replaces them with the result of
		/// Split, so their length then follows the machine's strings.
		/// </summary>
		string[] inclineArray=new string[4];
		string[] speedArray=new string[4];
		string[] loadArray=new string[4];

		public MachineModel Machine
		{
			get { return _machine; }
			set { SetProperty(ref _machine, value); }
		}

		ObservableCollection<ProgramTemplateModel> _templateList;

		public ObservableCollection<ProgramTemplateModel> TemplateList
		{
			get { return _templateList; }
			set { SetProperty(ref _templateList, value); }
		}

		public DelegateCommand<object> ItemTappedCommand { get; }

		public ScheduleTemplatePageViewModel(INavigationService navigationService
            ,IAppService service)
            :base(navigationService)	
        {
			_navigationService = navigationService;
			_service = service;
			ItemTappedCommand = new DelegateCommand<object>(ItemTapped);
        }

		public override void Initialize(INavigationParameters parameters)
		{
            base.Initialize(parameters);
            ScheduleItem = parameters.GetValue<ScheduleItem>("ScheduleItem");
            Machine = parameters.GetValue<MachineModel>("SelectedMachine");
            member = parameters.GetValue<Member>("Member");
            ScheduleType = parameters.GetValue<string>("ScheduleType");
            
            // Machine must already be set here, because both the request and the chart building
            // read its DeviceID.
            GetScheduleTemplate();
		}

		/// <summary>
		/// This is async void, so the caller cannot await it, and any exception, including one from
		/// a null Machine, ends in the catch and is only written to the console.
		/// </summary>
		public async void GetScheduleTemplate()
		{
            try
            {
                // Without internet access a toast is shown and TemplateList keeps its previous
                // value.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }

                // The loading indicator stays up until the using block ends, which is after the
                // templates and their chart strings are built.
                using (var progressDialog = UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    // Only the low byte of DeviceID is sent, as a decimal string; for example, a
                    // DeviceID of 0x0203 requests templates for "3".
                    HttpResponseMessage response = await _service.GetScheduleTemplatesAysnc((Machine.DeviceID & 0xff).ToString());

                    if (response.IsSuccessStatusCode)
                    {
                        ObservableCollection<ProgramTemplateModel> templateList = JsonConvert.DeserializeObject<ObservableCollection<ProgramTemplateModel>>(await response.Content.ReadAsStringAsync());
                        TemplateList = templateList;
                        if ((Machine.DeviceID & 0xff) == (byte)DeviceID.TM)
                        {
                            for(int i = 0; i < TemplateList.Count; i++)
                            {
                                // Image receives the string that GenerateSvgUrl builds from that
                                // template's steps.
                                TemplateList[i].Image = GenerateSvgUrl(TemplateList[i]);
                            }
                        }
						else
						{
                            for (int i = 0; i < TemplateList.Count; i++)
                            {
                                TemplateList[i].Image = GenerateSvgUrl(TemplateList[i]);
                            }
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailLoading);
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("This Way:" + ex.ToString());
            }
        }

        /// <summary>
        /// The sender must be a ProgramTemplateModel, and the cast throws for anything else. The
        /// method builds and stores the program in ScheduleItem, then navigates.
        /// </summary>
        public void ItemTapped(object sender)
        {
            ProgramTemplateModel model = (ProgramTemplateModel)sender;
            string program;
            int speedbarValue;
            int inclineValue;
            int loadbarValue=0;
            if ((Machine.DeviceID & 0xff) == (byte)DeviceID.TM)
            {
                ObservableCollection<TreadmillProgram> programList = new ObservableCollection<TreadmillProgram>();

                 // Entries 1, 2 and 3 of each split list serve L, M and H, so both strings need at
                 // least four numeric comma-separated entries. For example, Speed "0,30,60,90"
                 // gives M → 60. Entry 0 is never read here.
                 speedArray = Machine.Speed.Split(',');
                 inclineArray = Machine.Incline.Split(',');

                for(var i = 0; i < model.Program.Count; i++)
				{
					// Steps where neither InclineStamp nor Speedtamp is 1 produce no program
					// entry, but the index i still counts them, so later entries keep their time
					// offsets.
					if (model.Program[i].InclineStamp != 1 && model.Program[i].Speedtamp != 1)
						continue;

					bool inclinestamp;
					bool stamp;
                    if (model.Program[i].InclineStamp == 1) inclinestamp = true;
                    else inclinestamp = false;

                    if(model.Program[i].Speedtamp == 1)stamp = true;
					else stamp = false;

                    // Any level other than H, M or L yields 0.
                    switch (model.Program[i].Speed)
					{
						case "H":
						speedbarValue = Convert.ToInt32(speedArray[3]);
							break;
                        case "M":
                            speedbarValue = Convert.ToInt32(speedArray[2]);
                            break;
                        case "L":
                            speedbarValue = Convert.ToInt32(speedArray[1]);
                            break;
                        default:
                            speedbarValue = 0;
                            break;
                    }

                    switch (model.Program[i].Incline)
                    {
                        case "H":
                            inclineValue = Convert.ToInt32(inclineArray[3]);
                            break;
                        case "M":
                            inclineValue = Convert.ToInt32(inclineArray[2]);
                            break;
                        case "L":
                            inclineValue = Convert.ToInt32(inclineArray[1]);
                            break;
                        default:
                            inclineValue = 0;
                            break;
                    }

                    // Seconds is the step index times 30, so the step at index 3 starts at 90
                    // seconds however many earlier steps were skipped. Speed is narrowed to short
                    // and incline to byte.
                    programList.Add(new TreadmillProgram
					{
						Speed=(short)speedbarValue,
						Stamp=stamp,
						Incline=(byte)inclineValue,
						InclineStamp=inclinestamp,
						Seconds=i*30,
					});
                }
                program = JsonConvert.SerializeObject(programList);
            }
			else
			{
                ObservableCollection<UtilityProgram> programList = new ObservableCollection<UtilityProgram>();

                // This uses the same index scheme as speed and incline: Load entries 1 to 3 serve
                // L, M and H.
                loadArray = Machine.Load.Split(',');
                for(var i = 0; i < model.Program.Count; i++)
				{
					// Only steps whose Stamp is 1 are kept; every kept entry is marked Stamp =
					// true and timed at i * 30 seconds.
					if (model.Program[i].Stamp != 1)
						continue;
                    switch (model.Program[i].Load)
					{
						case "H":
						loadbarValue = Convert.ToInt32(loadArray[3]);
							break;
                        case "M":
                            loadbarValue = Convert.ToInt32(loadArray[2]);
                            break;
                        case "L":
                            loadbarValue = Convert.ToInt32(loadArray[1]);
                            break;
                        default:
                            loadbarValue = 0;
                            break;
                    }
					programList.Add(new UtilityProgram
					{
						Loads=(byte)loadbarValue,
						Seconds= i*30,
                        Stamp = true
					});
				}
                program = JsonConvert.SerializeObject(programList);
            }
            // The tapped template sets the schedule item's duration to 300 seconds and marks it as
            // template-based. The item is the same object received in Initialize, so the change is
            // visible to anyone holding that instance.
            ScheduleItem.TargetSeconds = 5 * 60;
            ScheduleItem.Program = program;
            ScheduleItem.TemplateID = model.ID;
			ScheduleItem.TemplateTitle = "Program";
			ScheduleItem.TemplateName = model.Name;
			ScheduleItem.IsTemplate = true;

            // The values are forwarded under the same keys Initialize reads, so ScheduleDetailPage
            // gets the updated item with the unchanged machine, member and schedule type.
            NavigationParameters arameters = new NavigationParameters();
            arameters.Add("ScheduleItem", ScheduleItem);
            arameters.Add("SelectedMachine", Machine);
            arameters.Add("Member", member);
            arameters.Add("ScheduleType", ScheduleType);
            _navigationService.NavigateAsync("ScheduleDetailPage", arameters);
        }

		/// <summary>
		/// Builds one chart entry per template step, stamped or not, then serializes the chart
		/// description to JSON. The JSON and the template name go to SVGHelper.GenerateSVG, whose
		/// string becomes the template's Image.
		/// </summary>
		private string GenerateSvgUrl(ProgramTemplateModel programModel)
        {
            SvgProgram svgProgram = new SvgProgram();
            svgProgram.Program = new ObservableCollection<SvgProgramContent>();

            for (int i = 0; i < programModel.Program.Count; i++)
            {
				if ((Machine.DeviceID & 0xff) == (byte)DeviceID.TM)
				{
                    svgProgram.Program.Add(new SvgProgramContent
                    {
                        Bar_Value = GetSvgValue(programModel.Program[i].Speed),
                        Bar_Color = GetSvgBarColor(programModel.Program[i].Speed),
                        Line_Value = GetSvgValue(programModel.Program[i].Incline)
                    });
                }
                else
                {
                    // Charts that don't use speed and incline have only bars, with the line value
                    // fixed at -10 for every step.
                    svgProgram.Program.Add(new SvgProgramContent
                    {
                        Bar_Value = GetSvgValue(programModel.Program[i].Load),
                        Bar_Color = GetSvgBarColor(programModel.Program[i].Load),
                        Line_Value = -10
                    });
                }
            }
            svgProgram.ID = programModel.ID;
            svgProgram.Name = programModel.Name;
            svgProgram.BG_Color = "#FFFFFF";
            svgProgram.Line_Color = "#000000";
            // Max_Value 100 matches the highest value GetSvgValue can return, which is for "D".
            svgProgram.Max_Value = 100;
            svgProgram.Loop = 1;

            var programString = JsonConvert.SerializeObject(svgProgram);

            return SVGHelper.GenerateSVG(svgProgram.Name, programString);
        }

		/// <summary>
		/// Maps a level letter to a bar height: U 20, L 40, M 60, H 85, D 100. Anything else,
		/// including null, gives 30.
		/// </summary>
		private int GetSvgValue(string value)
		{
			int result;
			switch (value)
			{
				case "U":
					result = 20;
					break;
				case "L":
					result = 40;
				    break;
                case "M":
                    result = 60;
                    break;
                case "H":
                    result = 85;
                    break;
                case "D":
                    result = 100;
                    break;
                default:
                    result = 30;
                    break;
            }
			return result;
        }

        /// <summary>
        /// Gives each level letter its own hex color, in the same order as GetSvgValue; unknown
        /// letters get grey #808080.
        /// </summary>
        private string GetSvgBarColor(string value)
        {
            string result;
            switch (value)
            {
                case "U":
                    result = "#0000FF";
                    break;
                case "L":
                    result = "#00FF00";
                    break;
                case "M":
                    result = "#FFFF00";
                    break;
                case "H":
                    result = "#FFA500";
                    break;
                case "D":
                    result = "#FF0000";
                    break;
                default:
                    result = "#808080";
                    break;
            }
            return result;
        }
    }
}
