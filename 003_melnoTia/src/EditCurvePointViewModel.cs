/*
 * Adapts one IgnitionCurvePoint for editing in a list row. It creates entry view models for the
 * point's X value and degrees, writes each edit back to the point and reports it to the parent
 * EditCurveViewModel. Deleting is handed to the parent's DeletePointCommand, with this row as the
 * parameter.
 */
using _123FormsControls;
using _123FormsControls.ViewModels;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.Model;
using _melnoTia.ViewModels;
using Xamarin.Forms;

namespace _melnoTia
{
    public class EditCurvePointViewModel : BaseEntryViewModel
    {
        private readonly EditCurveViewModel _parent;
        private readonly IgnitionCurvePoint _point;
        private int _no;
        private string _noText;
        private bool _deleteable;
        public EditCurvePointViewModel(EditCurveViewModel parentVm, IgnitionCurveType curveType, IgnitionCurvePoint point)
        {
            _parent = parentVm;
            _point = point;
            // Numbering is 1-based: index 0 shows as No 1.
            No = point.Index + 1;
            Deleteable = true;
            XValue = EditCurveViewModel.GetXValueViewModel(curveType, point.XValue, true);
            XValue.ValueEditedEvent += OnXValueEdited;
            XUnit = XValue.Unit;
            Degrees = EditCurveViewModel.GetDegreesViewModel(curveType, point.Degrees, true);
            // Limits are set once here, from the X value and the degrees model, after both exist.
            EditCurveViewModel.UpdateMinMax(curveType, XValue.Value, Degrees);
            Degrees.ValueEditedEvent += OnDegreesEditedEvent;
            DegreesUnit = Degrees.Unit;
        }

        public int No
        {
            get => _no;
            set
            {
                RaiseAndSetIfChanged(ref _no, value, () => No);
                // NoText is reassigned on every set; for example, No 4 gives "4.".
                NoText = No + ".";
            }
        }

        public string NoText
        {
            get => _noText;
            set => RaiseAndSetIfChanged(ref _noText, value, () => NoText);
        }

        public string XUnit { get; set; }

        public string DegreesUnit { get; set; }

        public string Error { get; set; }

        public string PlaceHolder { get; set; }

        public bool Deleteable
        {
            get => _deleteable;
            set => RaiseAndSetIfChanged(ref _deleteable, value, () => Deleteable);
        }

        public IntegerEntryViewModel XValue { get; set; }

        public DoubleEntryViewModel Degrees { get; set; }

        private void OnXValueEdited(object sender, System.EventArgs e)
        {
            // An error is only shown as a toast. The value is still copied to the point and the
            // parent is still notified.
            if (string.IsNullOrEmpty(XValue.Error) == false)
            {
                _parent.NotificationService.ShowToast(XValue.Error);                
            }

            _point.XValue = XValue.Value;
            _parent.PointEdited(this);
        }

        private void OnDegreesEditedEvent(object sender, System.EventArgs e)
        {
            // Same flow as for the X value, applied to the degrees.
            if (string.IsNullOrEmpty(Degrees.Error) == false)
            {
                _parent.NotificationService.ShowToast(Degrees.Error);                
            }

            _point.Degrees = Degrees.Value;
            _parent.PointEdited(this);
        }

        private Command _deletePointCommand;
        public Command DeletePointCommand => _deletePointCommand ?? (_deletePointCommand = new Command(DeletePoint));

        private bool CanDeletePoint() //! Currently unused, can be used for hiding delete button
        {
            return true;
        }

        private void DeletePoint()
        {
            // Passes this view model as the command parameter.
            _parent.DeletePointCommand.Execute(this);
        }
    }
}
