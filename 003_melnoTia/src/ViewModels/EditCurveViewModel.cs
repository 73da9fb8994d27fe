using System;
using System.Collections.ObjectModel;
using _123FormsControls.ViewModels;
using _123Helpers;
using _melnoTia.Model;
using Xamarin.Forms;

namespace _melnoTia.ViewModels
{
    /// <summary>
    /// Edits one curve of a copy of the displayed timing. An added, changed or deleted point is
    /// kept only while the curve stays valid; otherwise the reason is shown and the curve goes back
    /// to how it was. Save hands the timing back to the curve overview, Cancel drops it; backup
    /// (the timing on the unit or in the file) is not needed for either.
    /// </summary>
    public class EditCurveViewModel : BaseAppViewModel
    {
        /// <summary>
        /// The unit keeps RPM in steps of 50 and degrees in steps of 0.2.
        /// </summary>
        public const int RPMStep = 50;
        public const double DegreesStep = 0.2;

        private readonly SystemLog _log = new SystemLog(typeof(EditCurveViewModel));

        private readonly CurveOverviewViewModel _curveOverviewViewModel;
        private readonly IgnitionTiming _timing;
        private IgnitionCurve _accepted;

        private Command _addPointCommand;
        private Command<EditCurvePointViewModel> _deletePointCommand;
        private Command _saveCommand;
        private Command _cancelCommand;

        public EditCurveViewModel(AppViewModel appViewModel, CurveOverviewViewModel curveOverviewViewModel, IgnitionTiming backup, IgnitionTiming displayCurve, IgnitionCurveType curveType) : base(appViewModel)
        {
            _curveOverviewViewModel = curveOverviewViewModel;
            _timing = displayCurve.Copy();
            CurveType = curveType;
            Curve = curveType == IgnitionCurveType.Advance ? _timing.AdvanceCurve : _timing.VacuumCurve;
            _accepted = Curve.Copy();
            Title = curveType == IgnitionCurveType.Advance ? "Advance curve" : "Vacuum curve";

            // The advance curve's limit is the maximum RPM, the vacuum curve's the RPM where
            // vacuum advance starts.
            LimitSetting = curveType == IgnitionCurveType.Advance
                ? new IntegerEntryViewModel { Title = "RPM limit", Value = _timing.MaxRPM, Minimum = IgnitionTiming.MinLimitRPM, Maximum = IgnitionTiming.MaxLimitRPM, RoundBy = RPMStep }
                : new IntegerEntryViewModel { Title = "Starts @ RPM", Value = _timing.StartVacuumRPM, Minimum = IgnitionTiming.MinRPMStartVacuum, Maximum = IgnitionTiming.MaxRPMStartVacuum, RoundBy = RPMStep };
            LimitSetting.Unit = "RPM";
            LimitSetting.UpdateText();
            LimitSetting.ValueEditedEvent += OnLimitEdited;

            Points = new ObservableCollection<EditCurvePointViewModel>();
            RefreshPoints();
            AppViewModel.CurrentView = ViewEnum.EditCurve;
        }

        public IgnitionCurveType CurveType { get; private set; }

        /// <summary>
        /// The edited curve, inside the copy of the timing.
        /// </summary>
        public IgnitionCurve Curve { get; private set; }

        public string Title { get; private set; }

        public IntegerEntryViewModel LimitSetting { get; private set; }

        /// <summary>
        /// One row per point of the curve, in X order; rebuilt after every change.
        /// </summary>
        public ObservableCollection<EditCurvePointViewModel> Points { get; private set; }

        public Command AddPointCommand => _addPointCommand ?? (_addPointCommand = new Command(AddPoint));

        public Command<EditCurvePointViewModel> DeletePointCommand => _deletePointCommand ?? (_deletePointCommand = new Command<EditCurvePointViewModel>(DeletePoint));

        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(Save));

        public Command CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(Cancel));

        /// <summary>
        /// Called by a row after it wrote its new value into its point.
        /// </summary>
        public void PointEdited(EditCurvePointViewModel point)
        {
            CheckCurve();
        }

        public static IntegerEntryViewModel GetXValueViewModel(IgnitionCurveType curveType, int xValue, bool isEnabled)
        {
            var advance = curveType == IgnitionCurveType.Advance;
            var viewModel = new IntegerEntryViewModel
            {
                Value = xValue,
                Minimum = advance ? IgnitionCurve.MinRPM : IgnitionCurve.MinVacuum,
                Maximum = advance ? IgnitionCurve.MaxRPM : IgnitionCurve.MaxVacuum,
                Unit = advance ? "RPM" : "kP",
                RoundBy = advance ? RPMStep : -1,
                IsEnabled = isEnabled
            };
            viewModel.UpdateText();
            return viewModel;
        }

        public static DoubleEntryViewModel GetDegreesViewModel(IgnitionCurveType curveType, double degrees, bool isEnabled)
        {
            var viewModel = new DoubleEntryViewModel { Value = degrees, Unit = "°", RoundBy = DegreesStep, IsEnabled = isEnabled };
            viewModel.UpdateText();
            return viewModel;
        }

        /// <summary>
        /// Sets the degrees range that the curve type allows at the given X.
        /// </summary>
        public static void UpdateMinMax(IgnitionCurveType curveType, int xValue, DoubleEntryViewModel degrees)
        {
            degrees.Minimum = IgnitionCurve.GetMinDegrees(curveType, xValue);
            degrees.Maximum = IgnitionCurve.GetMaxDegrees(curveType, xValue);
        }

        /// <summary>
        /// The new point goes halfway between the last two points, on the unit's steps, so the
        /// curve keeps its end at the highest X.
        /// </summary>
        private void AddPoint()
        {
            var points = Curve.Points;
            var last = points.Count > 0 ? points[points.Count - 1] : new IgnitionCurvePoint { XValue = Curve.MaxXValue };
            var before = points.Count > 1 ? points[points.Count - 2] : new IgnitionCurvePoint();
            var xStep = CurveType == IgnitionCurveType.Advance ? RPMStep : 1;
            Curve.InsertPoint((int)DoubleEntryViewModel.RoundTo((before.XValue + last.XValue) / 2, xStep), DoubleEntryViewModel.RoundTo((before.Degrees + last.Degrees) / 2, DegreesStep), false);
            CheckCurve();
        }

        private void DeletePoint(EditCurvePointViewModel point)
        {
            Curve.RemovePoint(Curve.Points[Points.IndexOf(point)]);
            CheckCurve();
        }

        /// <summary>
        /// Keeps the curve when it is valid; else shows why and puts back the curve as it was
        /// before the change.
        /// </summary>
        private void CheckCurve()
        {
            Curve.Sort();
            if (Curve.Validate())
            {
                _accepted = Curve.Copy();
            }
            else
            {
                _log.Trace("Refused: " + Curve.ErrorMessage);
                NotificationService.ShowToast(Curve.ErrorMessage);
                Curve.ClearPoints();
                foreach (var point in _accepted.Points)
                {
                    Curve.Points.Add(point.Copy());
                }
            }
            RefreshPoints();
        }

        private void RefreshPoints()
        {
            Points.Clear();
            foreach (var point in Curve.Points)
            {
                Points.Add(new EditCurvePointViewModel(this, CurveType, point));
            }
        }

        /// <summary>
        /// A limit outside its range is shown and replaced by the one kept.
        /// </summary>
        private void OnLimitEdited(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(LimitSetting.Error))
            {
                NotificationService.ShowToast(LimitSetting.Error);
                LimitSetting.Value = CurveType == IgnitionCurveType.Advance ? _timing.MaxRPM : _timing.StartVacuumRPM;
                LimitSetting.UpdateText();
            }
            else if (CurveType == IgnitionCurveType.Advance)
            {
                _timing.MaxRPM = LimitSetting.Value;
            }
            else
            {
                _timing.StartVacuumRPM = LimitSetting.Value;
            }
        }

        private void Save()
        {
            AppViewModel.CurrentView = ViewEnum.Tuning;
            _curveOverviewViewModel.DoneEditingCurve(_timing);
            AppViewModel.NavigateBack();
        }

        /// <summary>
        /// The overview keeps its timing; the callers navigate back themselves.
        /// </summary>
        private void Cancel()
        {
            AppViewModel.CurrentView = ViewEnum.Tuning;
        }
    }
}
