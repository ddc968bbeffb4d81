/*
 * Schedule and exercise-program models, shaped for Newtonsoft JSON and Xamarin.Forms binding.
 * ScheduleItem also carries a SQLite primary key. ScheduleItem is the central record: server
 * fields with fixed JSON keys, then display fields, with a StatusText getter that derives the text
 * and two colors from OnSchedule. Program templates arrive as ProgramTemplateModel step lists of
 * Program structs, and chart programs as SvgProgram lists of SvgProgramContent. Per-step machine
 * settings use TreadmillProgram or UtilityProgram, both inheriting FittvpProgram's seconds and
 * stamp flag. MetsKit and ScheduleDetailItem notify on every setter.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace RentaVik.Models.Schedule
{
    /// <summary>
    /// Base for per-step machine settings. Seconds is a plain auto-property that raises no
    /// notification, while Stamp does notify bound views.
    /// </summary>
    public class FittvpProgram: BindableBase
    {
        [JsonProperty(PropertyName = "seconds")]
        public int Seconds { get; set; }

        private bool _stamp;
        [JsonProperty(PropertyName = "stamp")]
        public bool Stamp
        {
            get { return _stamp; }
            set { SetProperty(ref _stamp, value); }
        }
    }

    /// <summary>
    /// Deserialized center entry. Its auto-properties raise no change notifications, so bound views
    /// only see values present when binding happens.
    /// </summary>
    public class GroupItem : BindableBase
    {
        /// <summary>
        /// 센터 아이디
        /// </summary>
        [JsonProperty(PropertyName = "groupID")]
        public string GroupID { get; set; }
        /// <summary>
        /// 센터 이름
        /// </summary>
        [JsonProperty(PropertyName = "groupName")]
        public string GroupName { get; set; }
        /// <summary>
        /// api 서버 주소
        /// </summary>
        [JsonProperty(PropertyName = "ip")]
        public string IP { get; set; }
    }

    /// <summary>
    /// Holds a weekly MET target and two running values. None of its properties carry JsonProperty
    /// attributes, so Newtonsoft would use the property names themselves as keys.
    /// </summary>
    public class MetsKit : BindableBase
    {

        /// <summary>
        /// The target is an int while both running values are doubles, so fractional totals sit
        /// against a whole-number goal.
        /// </summary>
        private int _weekMets;
        /// <summary>
        /// 주간 목표 수치
        /// </summary>
        public int WeekMets
        {
            get => _weekMets;
            set => SetProperty(ref _weekMets, value);
        }

        private double _totalMets;
        /// <summary>
        /// 합계 
        /// </summary>
        public double TotalMets
        {
            get => _totalMets;
            set => SetProperty(ref _totalMets, value);
        }

        private double _currentMets;
        /// <summary>
        /// 현재 machine
        /// </summary>
        public double CurrentMets
        {
            get => _currentMets;
            set => SetProperty(ref _currentMets, value);
        }
    }

    /// <summary>
    /// Template as returned by the server: an id, a name and an ordered list of steps.
    /// </summary>
    public class ProgramTemplateModel
    {
        [JsonProperty(PropertyName = "id")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "program")]
        public ObservableCollection<Program> Program { get; set; }
        /// <summary>
        /// Image is excluded from JSON, so it is null after deserialization until client code
        /// assigns it.
        /// </summary>
        [JsonIgnore]
        public string Image { get; set; }
    }

    /// <summary>
    /// One template step. Because this is a struct, reading an item from the collection yields a
    /// copy, and changing a field on that copy leaves the stored step unchanged. Levels arrive as
    /// strings and stamps as bytes.
    /// </summary>
    public struct Program
    {
        /// <summary>
        /// Each JSON key is fixed by its attribute, so renaming a C# property does not change the
        /// wire format.
        /// </summary>
        [JsonProperty(PropertyName = "second")]
        public int Second { get; set; }
        [JsonProperty(PropertyName = "load_level")]
        public string Load { get; set; }
        [JsonProperty(PropertyName = "load_stamp")]
        public byte Stamp { get; set; }
        [JsonProperty(PropertyName = "speed_level")]
        public string Speed { get; set; }
        [JsonProperty(PropertyName = "incline_level")]
        public string Incline { get; set; }
        /// <summary>
        /// Speedtamp is bound to the "speed_stamp" key; its spelling affects only C# callers.
        /// </summary>
        [JsonProperty(PropertyName = "speed_stamp")]
        public byte Speedtamp { get; set; }
        [JsonProperty(PropertyName = "incline_stamp")]
        public byte InclineStamp { get; set; }
    }

    /// <summary>
    /// 프로그램 프리뷰 데이터
    /// </summary>
    public class ScheduleDetailItem : BindableBase
    {
        /// <summary>
        /// Every property here notifies through SetProperty, and none carries JSON attributes.
        /// </summary>
        private int _seconds;
        /// <summary>
        /// 시간(초)
        /// </summary>
		public int Seconds
		{
			get => _seconds;
			set => SetProperty(ref _seconds, value);
		}

		/// <summary>
		/// Setters store any int. Nothing here clamps Value1 to MinValue1..MaxValue1 or Value2 to
		/// MinValue2..MaxValue2.
		/// </summary>
		private int _value1;
        /// <summary>
        /// 값1
        /// </summary>
		public int Value1
		{
			get => _value1;
			set => SetProperty(ref _value1, value);
		}

		private int _value2;
        /// <summary>
        /// 값2
        /// </summary>
		public int Value2
		{
			get => _value2;
			set => SetProperty(ref _value2, value);
		}

		private string _value1T;
        /// <summary>
        /// 값1 단위
        /// </summary>
		public string Value1T
		{
			get => _value1T;
			set => SetProperty(ref _value1T, value);
		}

		private string _value2T;
        /// <summary>
        /// 값2 단위
        /// </summary>
		public string Value2T
		{
			get => _value2T;
			set => SetProperty(ref _value2T, value);
		}

		/// <summary>
		/// Only a flag for binding: Value2 and its bounds keep their values whether or not this is
		/// true.
		/// </summary>
		private bool _value2Visible;
        /// <summary>
        /// 값2 보이기 여부
        /// </summary>
		public bool Value2Visible
		{
			get => _value2Visible;
			set => SetProperty(ref _value2Visible, value);
		}

		private int _maxvalue1;
        /// <summary>
        /// 값1 최대
        /// </summary>
		public int MaxValue1
		{
			get => _maxvalue1;
			set => SetProperty(ref _maxvalue1, value);
		}

		private int _minvalue1;
        /// <summary>
        /// 값1 최소
        /// </summary>
		public int MinValue1
		{
			get => _minvalue1;
			set => SetProperty(ref _minvalue1, value);
		}

		private int _maxvalue2;
        /// <summary>
        /// 값2 최대
        /// </summary>
		public int MaxValue2
		{
			get => _maxvalue2;
			set => SetProperty(ref _maxvalue2, value);
		}

		private int _minvalue2;
        /// <summary>
        /// 값2 최소
        /// </summary>
		public int MinValue2
		{
			get => _minvalue2;
			set => SetProperty(ref _minvalue2, value);
		}

		private Color _color1;
        /// <summary>
        /// 색1
        /// </summary>
		public Color Color1
		{
			get => _color1;
			set => SetProperty(ref _color1, value);
		}

		private Color _color2;
        /// <summary>
        /// 색2
        /// </summary>
		public Color Color2
		{
			get => _color2;
			set => SetProperty(ref _color2, value);
		}

		private double _mets;
        /// <summary>
        /// METs
        /// </summary>
		public double METs
		{
			get => _mets;
			set => SetProperty(ref _mets, value);
		}

    }

    /// <summary>
    /// 운동 일정
    /// </summary>
    public class ScheduleItem : BindableBase
    {
        /// <summary>
        /// FittvpID is the SQLite primary key, so a table holds at most one row per ID. The
        /// existing comments say the server always receives a GUID here.
        /// </summary>
        private string _fittvpID;
        #region JSON properties 변경 불가
        #region 서버 전송

        // 서버통신시 사용할 unique id
        // fitTVP 서버 보낼때 무조건 guid를 보낸다
        // 장비 key 2 15자리 제한에 안맞기 때문
        // 센터에서도 다른 기준으로는 보내지 않는다 
        [PrimaryKey]
        [JsonProperty(PropertyName = "fittvpID")]
        public string FittvpID
        {
            get => _fittvpID;
            set => SetProperty(ref _fittvpID, value);
        }

        private string _memberID;
        /// <summary>
        /// GYM member ID
        /// </summary>
        [JsonProperty(PropertyName = "memberID")]
        public string MemberID
        {
            get => _memberID;
            set => SetProperty(ref _memberID, value);
        }

        /// <summary>
        /// Kept as a string, so its format is whatever the server sends and expects. Nothing in
        /// this type parses it.
        /// </summary>
        private string _logTime;
        /// <summary>
        /// Exercise time
        /// </summary>
        [JsonProperty(PropertyName = "logTime")]
        public string LogTime
        { 
			get => _logTime;
			set => SetProperty(ref _logTime, value); 
        }

        /// <summary>
        /// Order, like the other server fields, notifies bound views when it changes and is
        /// serialized under the key in its attribute.
        /// </summary>
        private int _order;
        /// <summary>
        /// exercise sequence
        /// </summary>
        [JsonProperty(PropertyName = "order")]
        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        private string _groupID;
        /// <summary>
        /// GYM ID
        /// </summary>
        [JsonProperty(PropertyName = "groupID")]
        public string GroupID
        {
            get => _groupID;
            set => SetProperty(ref _groupID, value);
        }

        private string _machineID;
        /// <summary>
        /// machine ID
        /// </summary>
        [JsonProperty(PropertyName = "machineID")]
        public string MachineID
        {
            get => _machineID;
            set => SetProperty(ref _machineID, value);
        }

        /// <summary>
        /// A double, matching MetsKit's running totals and ScheduleDetailItem.METs.
        /// </summary>
        private double _met;
        /// <summary>
        /// met
        /// </summary>
        [JsonProperty(PropertyName = "mets")]
        public double METs
        {
            get => _met;
            set => SetProperty(ref _met, value);
        }

        private int _targetSeconds;
        /// <summary>
        /// Target value
        /// </summary>
        [JsonProperty(PropertyName = "targetSeconds")]
        public int TargetSeconds
        {
            get => _targetSeconds;
            set => SetProperty(ref _targetSeconds, value);
        }

        /// <summary>
        /// A single string here, unlike ProgramTemplateModel, which carries its steps as a
        /// collection.
        /// </summary>
        private string _program;
        /// <summary>
        /// exercise program
        /// </summary>
        [JsonProperty(PropertyName = "program")]
        public string Program
        {
            get => _program;
            set => SetProperty(ref _program, value); 
        }

        /// <summary>
        /// Together with IsTemplate and the template title and name below, this links the item to a
        /// saved template.
        /// </summary>
        private int _templateID;
        /// <summary>
        /// Unique Program ID
        /// </summary>
        [JsonProperty(PropertyName = "templateID")]
        public int TemplateID
        {
            get => _templateID;
            set => SetProperty(ref _templateID, value);
        }

        private int _meterID;
        /// <summary>
        /// meter ID
        /// </summary>
        [JsonProperty(PropertyName = "meterID")]
        public int MeterID
        {
            get => _meterID;
            set => SetProperty(ref _meterID, value);
        }
        #endregion

        #region UI
        /// <summary>
        /// Display-only state for the list cell, filled in by client code rather than by the server
        /// fields above.
        /// </summary>
        [JsonIgnore]
        private bool _isTemplate;
		/// <summary>
		/// 스케줄 아이템이 "나의 프로그램"인지 표시해줄 프로퍼티
        /// UI 전용
		/// </summary>
        public bool IsTemplate
		{
			get => _isTemplate;
			set => SetProperty(ref _isTemplate, value);
		}

        [JsonIgnore]
        private string _templateTitle;
        public string TemplateTitle
		{
			get => _templateTitle;
			set => SetProperty(ref _templateTitle, value);
		}

        [JsonIgnore]
        private string _templateName;
        public string TemplateName
		{
			get => _templateName;
			set => SetProperty(ref _templateName, value);
		}

        [JsonIgnore]
        private string _field;
        public string Field
        {
            get => _field;
            set => SetProperty(ref _field, value);
        }

        [JsonIgnore]
        private string _machine;
        public string Machine
        {
            get => _machine;
            set => SetProperty(ref _machine, value);
        }

        [JsonIgnore]
        private string _iconUrl;
        /// <summary>
        /// UI 표시
        /// </summary>
        public string IconUrl
		{
			get => _iconUrl;
			set => SetProperty(ref _iconUrl, value);
		}

        [JsonIgnore]
        private string _value1T;
        /// <summary>
        /// 값1 타이틀
        /// </summary>
        public string Value1T
        {
            get => _value1T;
            set => SetProperty(ref _value1T, value);
        }

        [JsonIgnore]
        private string _value1;
        /// <summary>
        /// 값1
        /// </summary>
        public string Value1
        {
            get => _value1;
            set => SetProperty(ref _value1, value);
        }

        [JsonIgnore]
        private string _value2T;
        /// <summary>
        /// 값2 타이틀
        /// </summary>
        public string Value2T
        {
            get => _value2T;
            set => SetProperty(ref _value2T, value);
        }

        [JsonIgnore]
        private string _value2;
        /// <summary>
        /// 값2
        /// </summary>
        public string Value2
        {
            get => _value2;
            set => SetProperty(ref _value2 , value);
        }

        /// <summary>
        /// OnSchedule decides which text and colors the StatusText getter produces. Changing
        /// OnSchedule raises no StatusText notification, so the derived text updates only when
        /// StatusText is read again.
        /// </summary>
        [JsonIgnore]
        private bool _onSchedule;
        /// <summary>
        /// 스케줄 중
        /// </summary>
        public bool OnSchedule
		{
			get => _onSchedule;
			set => SetProperty(ref _onSchedule, value);
		}

        [JsonIgnore]
        private string _statusText;
        /// <summary>
        /// 스케줄 시작/종료 표시
        /// </summary>
		public string StatusText
		{
			// Reading this property can also write two others. With a non-empty GroupID, the
			// getter recomputes the text from OnSchedule and assigns BannerColor and StatusColor,
			// whose setters notify. For example, OnSchedule true gives "✖" with banner #8FBC8F and
			// status #FF0000. False gives "✓" with #CD5C5C and #006400. With a null or empty
			// GroupID, the stored text is returned and the colors are left untouched.
			get
			{
                if (string.IsNullOrEmpty(GroupID)) return _statusText;
				if (OnSchedule)
				{
					// The backing field is assigned directly here, so recomputing the text raises
					// no notification for StatusText itself.
					_statusText = "✖";
					BannerColor = "#8FBC8F";
					StatusColor = "#FF0000";
				}
				else
				{
					_statusText = "✓";
					BannerColor = "#CD5C5C";
					StatusColor = "#006400";
				}
				return _statusText;
			}
			// A set value is stored and notified, but for items with a non-empty GroupID the next
			// read overwrites it. Only items without a GroupID keep what was set.
			set => SetProperty(ref _statusText, value);
		}

        [JsonIgnore]
        private string _bannerColor;
        /// <summary>
        /// 완료 되었을때 아이템의 배경색
        /// </summary>
		public string BannerColor
		{
			get => _bannerColor;
			set => SetProperty(ref _bannerColor, value);
		}

        [JsonIgnore]
        private string _statusColor;
        /// <summary>
        /// 운동상태 배경 색
        /// </summary>
		public string StatusColor
		{
			get => _statusColor;
			set => SetProperty(ref _statusColor, value);
		}

        /// <summary>
        /// IsSchedule and LogSeq are plain bindable values; nothing in this type reads them.
        /// </summary>
        [JsonIgnore]
        private bool _isSchedule;
        /// <summary>
        /// 해당 스케줄을 아직 진행 안했는지
        /// </summary>
        public bool IsSchedule
		{
			get => _isSchedule;
            set => SetProperty(ref _isSchedule, value);
		}

        [JsonIgnore]
        private int _logSeq;
        /// <summary>
        /// 운동 기록 시퀀스
        /// </summary>
		public int LogSeq
		{
			get => _logSeq;
			set => SetProperty(ref _logSeq, value);
		}


        #endregion
        #endregion


        /// <summary>
        /// 무브먼트 디바이스 Guid
        /// </summary>
        [JsonIgnore]
        public Guid MachineGuid { get; set; }
    }
    /// <summary>
    ///　SVG 프로그램
    /// </summary>
	public class SvgProgram : BindableBase
    {
        /// <summary>
        /// 식별 ID
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int ID { get; set; }
        /// <summary>
        /// 운동 Title
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// 막대 색
        /// </summary>
        [JsonProperty(PropertyName = "bg_color")]
        public string BG_Color { get; set; }
        /// <summary>
        /// 선 색
        /// </summary>
        [JsonProperty(PropertyName = "line_color")]
        public string Line_Color { get; set; }
        /// <summary>
        /// 최대값
        /// </summary>
        [JsonProperty(PropertyName = "max_value")]
        public int Max_Value { get; set; }
        /// <summary>
        /// 반복 횟수
        /// </summary>
        [JsonProperty(PropertyName = "loop")]
        public int Loop { get; set; }
        /// <summary>
        /// The chart's point list. Each point holds a bar value, a bar color and a line value,
        /// while the chart's colors, maximum and loop count sit on the SvgProgram itself.
        /// </summary>
        [JsonProperty(PropertyName = "program")]
        public ObservableCollection<SvgProgramContent> Program { get; set; }
    }
    /// <summary>
    /// SVG 프로그램 컨텐츠
    /// </summary>
	public class SvgProgramContent
    {
        /// <summary>
        /// 바 차트 값
        /// </summary>
        [JsonProperty(PropertyName = "bar_value")]
        public int Bar_Value { get; set; }
        /// <summary>
        /// 바 차트 색상
        /// </summary>
        [JsonProperty(PropertyName = "bar_color")]
        public string Bar_Color { get; set; }
        /// <summary>
        /// 선 차트 값
        /// </summary>
        [JsonProperty(PropertyName = "line_value")]
        public int Line_Value { get; set; }
    }
    /// <summary>
    /// Treadmill step. Incline and Speed are serialized with the incline stamp flag, and they
    /// notify through SetProperty on change. Seconds and Stamp come from FittvpProgram.
    /// </summary>
    public class TreadmillProgram : FittvpProgram
    {
        /// <summary>
        /// A byte, so the incline can only hold 0 to 255, whatever MinIncline and MaxIncline say.
        /// </summary>
        private byte _incline;
        [JsonProperty(PropertyName = "incline")]
        public byte Incline
        {
            get { return _incline; }
            set { SetProperty(ref _incline, value); }
        }
        /// <summary>
        /// The min and max bounds are plain, unserialized auto-properties. They stay on the client,
        /// and the Incline and Speed setters do not check them.
        /// </summary>
        [JsonIgnore]
        public int MinIncline { get; set; }
		[JsonIgnore]
        public int MaxIncline { get; set; }

        private bool _inclineStamp;
        [JsonProperty(PropertyName = "inclineStamp")]
        public bool InclineStamp
        {
            get { return _inclineStamp; }
            set { SetProperty(ref _inclineStamp, value); }
        }

        /// <summary>
        /// A short, so speed values span -32768 to 32767 before any MinSpeed/MaxSpeed bound is
        /// applied elsewhere.
        /// </summary>
        private short _speed;
        [JsonProperty(PropertyName = "speed")]
        public short Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value); }
        }
        [JsonIgnore]
        public short MinSpeed { get; set; }
		[JsonIgnore]
        public short MaxSpeed { get; set; }
    }

    /// <summary>
    /// Step for other machines: a load level and a wattage, plus the seconds and stamp inherited
    /// from FittvpProgram.
    /// </summary>
    public class UtilityProgram : FittvpProgram
    {
        /// <summary>
        /// A byte, limiting Loads to 0 to 255, while MaxLoad is a short and is never compared
        /// against it here.
        /// </summary>
        private byte _loads;
        [JsonProperty(PropertyName = "loads")]
        public byte Loads 
        { 
            get => _loads;
            set => SetProperty(ref _loads, value); 
        }

		[JsonIgnore]
        public short MaxLoad { get; set; }

        /// <summary>
        /// Watt is serialized and notifies on change like Loads. MaxLoad is excluded from JSON and
        /// raises no notification.
        /// </summary>
        private short _watt;
        [JsonProperty(PropertyName = "watt")]
        public short Watt
        {
            get => _watt;
            set => SetProperty(ref _watt, value);
        }
    }
}
