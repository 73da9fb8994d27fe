/*
 * Holds one numbered ignition setup: an advance curve, a vacuum curve, a maximum RPM and a vacuum
 * start RPM, checked against fixed inclusive ranges. Changing MaxRPM or StartVacuumRPM re-runs
 * Validate. Validate clears ErrorMessage and stops at the first failing check; when a curve fails,
 * it copies that curve's own ErrorMessage. Copy, IsDifferent, Validate, Clear and Print all call
 * into both curves, so both must be non-null before any of them runs.
 */
using _lanbeTor;
using _123Helpers;

namespace _melnoTia.Model
{
    public class IgnitionTiming : BaseObject
    {
        public IgnitionTiming(int no, IgnitionCurve advanceCurve, IgnitionCurve vacuumCurve)
        {
            this.No = no;
            this.AdvanceCurve = advanceCurve;
            this.VacuumCurve = vacuumCurve;
        }

        /// <summary>
        /// Inclusive range for MaxRPM, used by Validate and by ValidateLimit for advance curves:
        /// 3000 and 8000 pass, 2999 fails.
        /// </summary>
        public const int MaxLimitRPM = 8000;
        public const int MinLimitRPM = 3000;

        /// <summary>
        /// Inclusive range for StartVacuumRPM, used by Validate and by ValidateLimit for vacuum
        /// curves.
        /// </summary>
        public const int MaxRPMStartVacuum = 8000;
        public const int MinRPMStartVacuum = 0;

        public int No { get; set; }
        public string ErrorMessage { get; set; }
        public TunePlusDescription Description { get; set; }

        public IgnitionCurve AdvanceCurve { get; set; }
        public IgnitionCurve VacuumCurve { get; set; }

        private readonly SystemLog _log = new SystemLog(typeof(IgnitionTiming));

        private int _maxRPM;
        public int MaxRPM
        {
            get => _maxRPM;
            set
            {
                // Validate runs only when RaiseAndSetIfChanged returns true. With both RPMs in
                // range it goes on to AdvanceCurve.Validate, so the curves must already be set
                // before either RPM is assigned.
                if (RaiseAndSetIfChanged(ref _maxRPM, value, () => MaxRPM))
                {
                    this.Validate();
                }
            }
        }

        private int _startVacuumRPM;
        public int StartVacuumRPM
        {
            get => _startVacuumRPM;
            set
            {
                if (RaiseAndSetIfChanged(ref _startVacuumRPM, value, () => StartVacuumRPM))
                {
                    this.Validate();
                }
            }
        }

        /// <summary>
        /// MemberwiseClone copies No, both RPMs and ErrorMessage, and leaves the log shared.
        /// Description and both curves are then replaced with their own copies so the clone does
        /// not share them; a null Description stays null.
        /// </summary>
        public IgnitionTiming Copy()
        {
            var copy = (IgnitionTiming)this.MemberwiseClone();
            copy.Description = this.Description?.Copy();
            copy.AdvanceCurve = this.AdvanceCurve.Copy();
            copy.VacuumCurve = this.VacuumCurve.Copy();
            return copy;
        }

        /// <summary>
        /// Compares the two RPMs, then the advance curve, then the vacuum curve, and returns at the
        /// first difference; Description is left to IsDescriptionDifferent. otherTiming must not be
        /// null.
        /// </summary>
        public bool IsDifferent(IgnitionTiming otherTiming)
        {
            if (this.MaxRPM != otherTiming.MaxRPM)
            {
                return true;
            }
            if (this.StartVacuumRPM != otherTiming.StartVacuumRPM)
            {
                return true;
            }
            if (this.AdvanceCurve.IsDifferent(otherTiming.AdvanceCurve))
            {
                return true;
            }
            if (this.VacuumCurve.IsDifferent(otherTiming.VacuumCurve))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null other timing counts as different. A null Description on this instance makes the
        /// result false, because the null-conditional call yields null and null == true is false.
        /// </summary>
        public bool IsDescriptionDifferent(IgnitionTiming otherTiming)
        {
            if (otherTiming == null)
            {
                return true;
            }
            if (this.Description?.IsDifferent(otherTiming.Description) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks in a fixed order, and ErrorMessage holds only the first failure. For example,
        /// MaxRPM 2500 fails the 3000 floor and the curves are never validated.
        /// </summary>
        public bool Validate()
        {
            this.ErrorMessage = "";

            if (this.MaxRPM < MinLimitRPM || this.MaxRPM > MaxLimitRPM)
            {
                this.ErrorMessage = "Maximum RPM not within limits";
                return false;
            }

            if (this.StartVacuumRPM < MinRPMStartVacuum || this.StartVacuumRPM > MaxRPMStartVacuum)
            {
                this.ErrorMessage = "Start vacuuum RPM not within limits";
                return false;
            }

            if (!this.AdvanceCurve.Validate())
            {
                this.ErrorMessage = this.AdvanceCurve.ErrorMessage;
                return false;
            }

            if (!this.VacuumCurve.Validate())
            {
                this.ErrorMessage = this.VacuumCurve.ErrorMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks a candidate value without storing it. Advance uses 3000..8000 and Vacuum uses
        /// 0..8000; any other curve type leaves the result true.
        /// </summary>
        public bool ValidateLimit(IgnitionCurveType pType, int limitValue)
        {
            bool returnValue = true;

            switch (pType)
            {
                case IgnitionCurveType.Advance:
                    if (limitValue < MinLimitRPM || limitValue > MaxLimitRPM)
                    {
                        returnValue = false;
                    }

                    break;

                case IgnitionCurveType.Vacuum:
                    if (limitValue < MinRPMStartVacuum || limitValue > MaxRPMStartVacuum)
                    {
                        returnValue = false;
                    }
                    break;
            }
            return returnValue;
        }

        public void Clear()
        {
            this.AdvanceCurve.ClearPoints();
            this.VacuumCurve.ClearPoints();
        }

        public void Print()
        {
            this.AdvanceCurve.Print("", 2);
            this.VacuumCurve.Print("", 2);
        }
    }
}
