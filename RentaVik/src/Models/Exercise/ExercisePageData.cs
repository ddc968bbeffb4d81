/*
 * Holds the live readings and display state for one exercise screen as change-notifying
 * properties, so that bound views refresh as new values arrive. Every setter goes through Prism's
 * SetProperty, which stores the value and raises PropertyChanged only when it differs from the
 * current one. Most metrics come as a current value with an average and a maximum, and some also
 * have a segment value. Callers fill each of these themselves, because no property here derives
 * one value from another. Boolean flags and two colors hold display state next to the readings,
 * and ExSummaryItem is a separate change-notifying title and value pair.
 */
using Prism.Mvvm;
using Xamarin.Forms;

namespace RentaVik.Models.Exercise
{
    public class ExercisePageData : BindableBase
    {
        /// <summary>
        /// The constructor does nothing, so all starting state comes from the field initializers.
        /// Numbers start at zero, strings start null, and only the flags and colors given an
        /// initializer below start with anything else.
        /// </summary>
        public ExercisePageData() { }

        /// <summary>
        /// This is the heart-rate color until a caller sets HRColor. Color is a struct, so
        /// SetProperty compares it by value, and assigning an equal color raises no notification.
        /// </summary>
        private Color _hrColor = Color.LightGray;
        /// <summary>
        /// The starting RPE color is parsed from a hex string once, when the object is built.
        /// </summary>
        private Color _rpeColor = Color.FromHex("#0000FF");
        /// <summary>
        /// Level and speed start visible. The other visibility fields have no initializer and so
        /// start false.
        /// </summary>
        private bool _isLevelVisible = true;
        private bool _isSpeedVisible = true;
        /// <summary>
        /// All three controllable flags start true.
        /// </summary>
        private bool _isTimeControllable = true;
        private bool _isLevelControllable = true;
        private bool _isWattControllable = true;

        #region Property

        #region Watt

        /// <summary>
        /// Watt readings are shorts, so a caller holding an int must cast explicitly and keep the
        /// value within -32768 to 32767.
        /// </summary>
        private short _watt;
        /// <summary>
        /// The target is kept apart from the measured Watt. Nothing here compares or limits one by
        /// the other.
        /// </summary>
        private short _targetWatt;
        /// <summary>
        /// The average and maximum are stored as given. They are not recomputed when Watt changes,
        /// so a caller that updates Watt must update them too.
        /// </summary>
        private short _wattAvg;
        private short _wattMax;

        // 區段值
        private short _wattSeg;

        public short Watt
        {
            get => _watt;
            set
            {
                // A notification is raised only on a real change. Setting 120 on a fresh object
                // notifies once (0 to 120), and setting 120 again notifies nothing.
                SetProperty(ref _watt, value);
            }
        }

        public short TargetWatt
        {
            get { return _targetWatt; }
            set { SetProperty(ref _targetWatt, value); }
        }

        public short WattAvg
        {
            set
            {
                SetProperty(ref _wattAvg, value);
            }
            get
            {
                return _wattAvg;
            }
        }

        public short WattMax
        {
            set
            {
                SetProperty(ref _wattMax, value);
            }
            get
            {
                return _wattMax;
            }
        }

        public short WattSeg
        {
            set
            {
                SetProperty(ref _wattSeg, value);
            }
            get
            {
                return _wattSeg;
            }
        }

        #endregion

        #region Level

        /// <summary>
        /// Level follows the same short-typed pattern as watt: current, average, maximum and
        /// segment, each set on its own.
        /// </summary>
        private short _level;
        private short _levelAvg;
        private short _levelMax;

        // 區段值
        private short _levelSeg;

        public short Level
        {
            set
            {
                SetProperty(ref _level, value);
            }
            get
            {
                return _level;
            }
        }

        public short LevelAvg
        {
            set
            {
                SetProperty(ref _levelAvg, value);
            }
            get
            {
                return _levelAvg;
            }
        }

        public short LevelMax
        {
            set
            {
                SetProperty(ref _levelMax, value);
            }
            get
            {
                return _levelMax;
            }
        }

        public short LevelSeg
        {
            set
            {
                SetProperty(ref _levelSeg, value);
            }
            get
            {
                return _levelSeg;
            }
        }

        #endregion

        #region Incline

        /// <summary>
        /// Incline is a short, so fractional inclines cannot be held. A caller must round or scale
        /// the value before assigning it.
        /// </summary>
        private short _incline;
        private short _inclineAvg;
        private short _inclineMax;

        // 區段值
        private short _inclineSeg;

        public short Incline
        {
            set
            {
                SetProperty(ref _incline, value);
            }
            get
            {
                return _incline;
            }
        }

        public short InclineAvg
        {
            set
            {
                SetProperty(ref _inclineAvg, value);
            }
            get
            {
                return _inclineAvg;
            }
        }

        public short InclineMax
        {
            set
            {
                SetProperty(ref _inclineMax, value);
            }
            get
            {
                return _inclineMax;
            }
        }

        public short InclineSeg
        {
            set
            {
                SetProperty(ref _inclineSeg, value);
            }
            get
            {
                return _inclineSeg;
            }
        }

        #endregion

        #region Speed

        /// <summary>
        /// Speed uses double, unlike the short-typed metrics, so a value such as 7.5 passes through
        /// without rounding.
        /// </summary>
        private double _speed;
        private double _speedAvg;
        private double _speedMax;

        public double Speed
        {
            set
            {
                SetProperty(ref _speed, value);
            }
            get
            {
                return _speed;
            }
        }

        public double SpeedAvg
        {
            set
            {
                SetProperty(ref _speedAvg, value);
            }
            get
            {
                return _speedAvg;
            }
        }

        public double SpeedMax
        {
            set
            {
                SetProperty(ref _speedMax, value);
            }
            get
            {
                return _speedMax;
            }
        }

        #endregion

        #region Cadence

        /// <summary>
        /// Cadence has no segment value, only current, average and maximum.
        /// </summary>
        private short _cadence;
        private short _cadenceAvg;
        private short _cadenceMax;

        public short Cadence
        {
            set
            {
                SetProperty(ref _cadence, value);
            }
            get
            {
                return _cadence;
            }
        }

        public short CadenceAvg
        {
            set
            {
                SetProperty(ref _cadenceAvg, value);
            }
            get
            {
                return _cadenceAvg;
            }
        }

        public short CadenceMax
        {
            set
            {
                SetProperty(ref _cadenceMax, value);
            }
            get
            {
                return _cadenceMax;
            }
        }

        #endregion

        #region Stroke

        private short _stroke;
        private short _strokeAvg;
        private short _strokeMax;
        /// <summary>
        /// StrokeCount is a counter kept separately from Stroke, and nothing links the two. As a
        /// short it cannot go past 32767.
        /// </summary>
        private short _strokeCount;

        public short Stroke
        {
            set
            {
                SetProperty(ref _stroke, value);
            }
            get
            {
                return _stroke;
            }
        }
        public short StrokeAvg
        {
            set
            {
                SetProperty(ref _strokeAvg, value);
            }
            get
            {
                return _strokeAvg;
            }
        }

        public short StrokeMax
        {
            set
            {
                SetProperty(ref _strokeMax, value);
            }
            get
            {
                return _strokeMax;
            }
        }

        public short StrokeCount
        {
            set
            {
                SetProperty(ref _strokeCount, value);
            }
            get
            {
                return _strokeCount;
            }
        }

        #endregion

        #region Pace

        /// <summary>
        /// Pace has only a current value, with no average or maximum.
        /// </summary>
        private short _pace;
        public short Pace
        {
            set
            {
                SetProperty(ref _pace, value);
            }
            get
            {
                return _pace;
            }
        }

        #endregion

        #region Heart Rate

        /// <summary>
        /// Heart-rate values are ints, unlike most other readings here.
        /// </summary>
        private int _heartRate;
        private int _hrAvg;
        private int _hrMax;

        // 當前心率
        public int HeartRate
        {
            set
            {
                SetProperty(ref _heartRate, value);
            }
            get
            {
                return _heartRate;
            }
        }

        // 平均心率
        public int HRAvg
        {
            set
            {
                SetProperty(ref _hrAvg, value);
            }
            get
            {
                return _hrAvg;
            }
        }

        public int HRMax
        {
            set
            {
                SetProperty(ref _hrMax, value);
            }
            get
            {
                return _hrMax;
            }
        }

        /// <summary>
        /// HRColor is set by its own assignment. Setting HeartRate does not change it, so a caller
        /// that colors by rate must update both.
        /// </summary>
        public Color HRColor
        {
            get
            {
                return _hrColor;
            }
            set
            {
                SetProperty(ref _hrColor, value);
            }
        }

        #endregion

        #region Heart Rate Right

        /// <summary>
        /// HRR is a double kept apart from the int heart-rate values, and nothing here derives it
        /// from them.
        /// </summary>
        private double _hrr;
        public double HRR
        {
            set
            {
                SetProperty(ref _hrr, value);
            }
            get
            {
                return _hrr;
            }
        }

        #endregion

        #region Slope

        /// <summary>
        /// The slope values are strings and stay null until set, so they carry whatever formatting
        /// the caller gives them.
        /// </summary>
        private string _slopeGrade;
        private string _slopeSort;
        private string _slopeGradeP;

        public string SlopeGrade
        {
            set
            {
                SetProperty(ref _slopeGrade, value);
            }
            get
            {
                return _slopeGrade;
            }
        }

        public string SlopeSort
        {
            set
            {
                SetProperty(ref _slopeSort, value);
            }
            get
            {
                return _slopeSort;
            }
        }

        public string SlopeGradeP
        {
            set
            {
                SetProperty(ref _slopeGradeP, value);
            }
            get
            {
                return _slopeGradeP;
            }
        }

        #endregion

        #region Time, Distance, MET, Calories

        /// <summary>
        /// TotalTime is a preformatted string, while distance, METs and calories are doubles. None
        /// of them is accumulated here, so the caller supplies running totals.
        /// </summary>
        private string _totalTime;
        private double _totalDistance;
        private double _totalMETs;
        private double _totalCalories;

        public string TotalTime
        {
            set
            {
                SetProperty(ref _totalTime, value);
            }
            get
            {
                return _totalTime;
            }
        }

        public double TotalDistance
        {
            set
            {
                SetProperty(ref _totalDistance, value);
            }
            get
            {
                return _totalDistance;
            }
        }

        public double TotalMETs
        {
            set
            {
                SetProperty(ref _totalMETs, value);
            }
            get
            {
                return _totalMETs;
            }
        }

        public double TotalCalories
        {
            set
            {
                SetProperty(ref _totalCalories, value);
            }
            get
            {
                return _totalCalories;
            }
        }

        #endregion

        #region RPE

        /// <summary>
        /// RPE is a short, and RPEColor below is set apart from it in the same way as HRColor is
        /// from HeartRate.
        /// </summary>
        private short _rpe;
        public short RPE
        {
            set
            {
                SetProperty(ref _rpe, value);
            }
            get
            {
                return _rpe;
            }
        }

        public Color RPEColor
        {
            get
            {
                return _rpeColor;
            }
            set
            {
                SetProperty(ref _rpeColor, value);
            }
        }

        #endregion

        #region IsVisible

        /// <summary>
        /// These fields have no initializer, so watt, incline, cadence, stroke, phase and tip all
        /// start hidden.
        /// </summary>
        private bool _isWattVisible;
        private bool _isInclineVisible;
        private bool _isCadenceVisible;
        private bool _isStrokeVisible;
        private bool _isPhaseVisible;
        private bool _isTipVisible;

        public bool IsWattVisible
        {
            get
            {
                return _isWattVisible;
            }
            set
            {
                SetProperty(ref _isWattVisible, value);
            }
        }

        public bool IsLevelVisible
        {
            get
            {
                return _isLevelVisible;
            }
            set
            {
                SetProperty(ref _isLevelVisible, value);
            }
        }

        public bool IsInclineVisible
        {
            get
            {
                return _isInclineVisible;
            }
            set
            {
                SetProperty(ref _isInclineVisible, value);
            }
        }

        public bool IsSpeedVisible
        {
            get
            {
                return _isSpeedVisible;
            }
            set
            {
                SetProperty(ref _isSpeedVisible, value);
            }
        }

        public bool IsCadenceVisible
        {
            get
            {
                return _isCadenceVisible;
            }
            set
            {
                SetProperty(ref _isCadenceVisible, value);
            }
        }

        public bool IsStrokeVisible
        {
            get
            {
                return _isStrokeVisible;
            }
            set
            {
                SetProperty(ref _isStrokeVisible, value);
            }
        }

        public bool IsPhaseVisible
        {
            get
            {
                return _isPhaseVisible;
            }
            set
            {
                SetProperty(ref _isPhaseVisible, value);
            }
        }

        public bool IsTipVisible
        {
            get
            {
                return _isTipVisible;
            }
            set
            {
                SetProperty(ref _isTipVisible, value);
            }
        }

        /// <summary>
        /// The controllable flags are stored with change notification only. Nothing in this class
        /// enforces them when values are set.
        /// </summary>
        public bool IsTimeControllable
        {
            get { return _isTimeControllable; }
            set { SetProperty(ref _isTimeControllable, value); }
        }

        public bool IsLevelControllable
        {
            get { return _isLevelControllable; }
            set { SetProperty(ref _isLevelControllable, value); }
        }

        public bool IsWattControllable
        {
            get { return _isWattControllable; }
            set { SetProperty(ref _isWattControllable, value); }
        }

        #endregion

        #region PhaseText

        /// <summary>
        /// The phase text stays null until a caller assigns it.
        /// </summary>
        private string _phaseText;
        public string PhaseText
        {
            set
            {
                SetProperty(ref _phaseText, value);
            }
            get
            {
                return _phaseText;
            }
        }

        #endregion

        #region Tip

        /// <summary>
        /// The tip text stays null until set, and it is independent of IsTipVisible.
        /// </summary>
        private string _tip;
        public string Tip
        {
            set
            {
                SetProperty(ref _tip, value);
            }
            get
            {
                return _tip;
            }
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Title and value are both strings, so a number must be formatted before it is assigned. Each
    /// raises PropertyChanged only when its text changes.
    /// </summary>
    public class ExSummaryItem : BindableBase
    {
        #region Fields

        private string _title;
        private string _value;
        #endregion

        #region Properties

        /// <summary>
        /// 標題
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        #endregion
    }
}
