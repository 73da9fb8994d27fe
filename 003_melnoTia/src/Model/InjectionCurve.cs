/*
 * Keeps a grid of injection points, each found by column and row and carrying RPM, vacuum, a time
 * and a closed-loop flag, together with scalar injection settings that raise PropertyChanged when
 * set. Each setter skips both the store and the event when the new value is within a tolerance of
 * the old one: 0.01 for prime and dead times, 0.1 for cold-enrichment values and point values, and
 * exact equality for enums and flags. The Min and Max constants give ranges, but neither the
 * setters nor AddPoint check them. Callers build the grid with AddPoint, read cells with GetPoint
 * and set NrRows themselves, because PrintCurve walks rows from it.
 */
using _lanbeTor;
using _123Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace _melnoTia.Model
{
    public class InjectionCurve : BaseObject
    {
        /// <summary>
        /// Points starts empty. NrRows and NrColumns stay 0 until a caller sets them, so PrintCurve
        /// prints no grid rows before then.
        /// </summary>
        public InjectionCurve(int nr)
        {
            this.Points = new ObservableCollection<InjectionCurvePoint>();
            this.Nr = nr;
        }

        /// <summary>
        /// Set only here in the constructor; Copy keeps it through MemberwiseClone.
        /// </summary>
        public int Nr { get; private set; }
        public int NrCylinders { get; set; }

        public ObservableCollection<InjectionCurvePoint> Points { get; set; }
        /// <summary>
        /// AddPoint does not update these counts, so they must be kept in step with the rows and
        /// columns actually added.
        /// </summary>
        public int NrRows { get; set; }
        public int NrColumns { get; set; }

        /// <summary>
        /// AddPoint does not check the point count against this.
        /// </summary>
        public const int MaxNrPoints = 10;

        public const int MaxRPM = 8000;

        public const int MaxRPMDegrees = 50;
        public const int MinRPMDegrees = 0;

        public const int MinRPM = 0;


        public const int MaxVacuum = 200;
        public const int MinVacuum = 0;

        public const int MaxVacuumDegrees = 20;
        /// <summary>
        /// The Below100 pair allows 0..20 and the Above100 pair allows -20..0, so the two cases
        /// have opposite signs.
        /// </summary>
        public const int MinVacuumDegreesAbove100 = -20;
        public const int MaxVacuumDegreesBelow100 = 20;
        public const int MinVacuumDegreesBelow100 = 0;
        public const int MaxVacuumDegreesAbove100 = 0;

        public const double MinPrime = 0;
        public const double MaxPrime = 25.5;

        public const double MinInjectionTime = 0;
        public const double MaxInjectionTime = 25.5;

        public const int MinPowerupRevolutions = 0;
        public const int MaxPowerupRevolutions = 65535;

        public const int MinLambdaStepSize = 0;
        public const int MaxLambdaStepSize = 255;
        public const int MinLambdaInterval = 0;
        public const int MaxLambdaInterval = 255;

        public const int MinAccelerationVacuumChange = 0;
        public const int MaxAccelerationVacuumChange = 255;
        public const int MinAccelerationVacuumLimit = 0;
        public const int MaxAccelerationVacuumLimit = 255;
        public const int MinAccelerationRevolutions = 0;
        public const int MaxAccelerationRevolutions = 255;
        public const int MinAccelerationLimitRPM = 0;
        public const int MaxAccelerationLimitRPM = 8000;

        public const double MinInjectorDeadTime = 0;
        public const double MaxInjectorDeadTime = 2.55;

        public const double MinColdEnrichmentTime = 0;
        public const double MaxColdEnrichmentTime = 25.5;

        private double _prime;
        public double Prime
        {
            get => _prime;
            set
            {
                // Changes smaller than 0.01 are dropped. With Prime at 1.00, setting 1.005 keeps
                // 1.00 and raises no event, while setting 1.02 stores it and notifies.
                if (Math.Abs(_prime - value) < 0.01)
                {
                    return;
                }
                _prime = value;
                this.RaisePropertyChanged("Prime");
            }
        }

        private int _powerupRevolutions;
        public int PowerupRevolutions
        {
            get => _powerupRevolutions;
            set
            {
                // Exact comparison for ints, so any real change notifies and re-setting the same
                // value does not.
                if (_powerupRevolutions == value)
                {
                    return;
                }
                _powerupRevolutions = value;
                this.RaisePropertyChanged("PowerupRevolutions");
            }
        }

        private int _lambdaStepSize;
        public int LambdaStepSize
        {
            get => _lambdaStepSize;
            set
            {
                if (_lambdaStepSize == value)
                {
                    return;
                }
                _lambdaStepSize = value;
                this.RaisePropertyChanged("LambdaStepSize");
            }
        }

        private int _lambdaInterval;
        public int LambdaInterval
        {
            get => _lambdaInterval;
            set
            {
                if (_lambdaInterval == value)
                {
                    return;
                }
                _lambdaInterval = value;
                this.RaisePropertyChanged("LambdaInterval");
            }
        }

        private EInjectionMode _injectionMode;
        public EInjectionMode InjectionMode
        {
            get => _injectionMode;
            set
            {
                if (_injectionMode == value)
                {
                    return;
                }
                _injectionMode = value;
                this.RaisePropertyChanged("InjectionMode");
            }
        }

        private int _accelerationVacuumChangeThreshold;
        public int AccelerationVacuumChangeThreshold
        {
            get => _accelerationVacuumChangeThreshold;
            set
            {
                if (_accelerationVacuumChangeThreshold == value)
                {
                    return;
                }
                _accelerationVacuumChangeThreshold = value;
                this.RaisePropertyChanged("AccelerationVacuumChangeThreshold");
            }
        }

        private int _accelerationVacuumLimit;
        public int AccelerationVacuumLimit
        {
            get => _accelerationVacuumLimit;
            set
            {
                if (_accelerationVacuumLimit == value)
                {
                    return;
                }
                _accelerationVacuumLimit = value;
                this.RaisePropertyChanged("AccelerationVacuumLimit");
            }
        }

        private int _accelerationRPMLimit;
        public int AccelerationRPMLimit
        {
            get => _accelerationRPMLimit;
            set
            {
                if (_accelerationRPMLimit == value)
                {
                    return;
                }
                _accelerationRPMLimit = value;
                this.RaisePropertyChanged("AccelerationRPMLimit");
            }
        }

        private int _accelerationRevolutions;
        public int AccelerationRevolutions
        {
            get => _accelerationRevolutions;
            set
            {
                if (_accelerationRevolutions == value)
                {
                    return;
                }
                _accelerationRevolutions = value;
                this.RaisePropertyChanged("AccelerationRevolutions");
            }
        }

        private double _injectorDeadTime0_12;
        public double InjectorDeadTime0_12
        {
            get => _injectorDeadTime0_12;
            set
            {
                // Same 0.01 tolerance as Prime, so dead-time edits below a hundredth neither
                // change the value nor notify.
                if (Math.Abs(_injectorDeadTime0_12 - value) < 0.01)
                {
                    return;
                }
                _injectorDeadTime0_12 = value;
                this.RaisePropertyChanged("InjectorDeadTime0_12");
            }
        }

        private double _injectorDeadTime12_14;
        public double InjectorDeadTime12_14
        {
            get => _injectorDeadTime12_14;
            set
            {
                if (Math.Abs(_injectorDeadTime12_14 - value) < 0.01)
                {
                    return;
                }
                _injectorDeadTime12_14 = value;
                this.RaisePropertyChanged("InjectorDeadTime12_14");
            }
        }

        private double _injectorDeadTime14Plus;
        public double InjectorDeadTime14Plus
        {
            get => _injectorDeadTime14Plus;
            set
            {
                if (Math.Abs(_injectorDeadTime14Plus - value) < 0.01)
                {
                    return;
                }
                _injectorDeadTime14Plus = value;
                this.RaisePropertyChanged("InjectorDeadTime14Plus");
            }
        }

        private double _coldEnrichmentTimeMinus20;
        public double ColdEnrichmentTimeMinus20
        {
            get => _coldEnrichmentTimeMinus20;
            set
            {
                // A coarser 0.1 tolerance: with the value at 2.0, setting 2.05 is ignored but 2.1
                // is stored.
                if (Math.Abs(_coldEnrichmentTimeMinus20 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichmentTimeMinus20 = value;
                this.RaisePropertyChanged("ColdEnrichmentTimeMinus20");
            }
        }
        private double _coldEnrichment0;
        public double ColdEnrichmentTime0
        {
            get => _coldEnrichment0;
            set
            {
                if (Math.Abs(_coldEnrichment0 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichment0 = value;
                this.RaisePropertyChanged("ColdEnrichmentTime0");
            }
        }

        private double _coldEnrichment20;
        public double ColdEnrichmentTime20
        {
            get => _coldEnrichment20;
            set
            {
                if (Math.Abs(_coldEnrichment20 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichment20 = value;
                this.RaisePropertyChanged("ColdEnrichmentTime20");
            }
        }

        private double _coldEnrichment40;
        public double ColdEnrichmentTime40
        {
            get => _coldEnrichment40;
            set
            {
                if (Math.Abs(_coldEnrichment40 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichment40 = value;
                this.RaisePropertyChanged("ColdEnrichmentTime40");
            }
        }

        private double _coldEnrichment60;
        public double ColdEnrichmentTime60
        {
            get => _coldEnrichment60;
            set
            {
                if (Math.Abs(_coldEnrichment60 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichment60 = value;
                this.RaisePropertyChanged("ColdEnrichmentTime60");
            }
        }

        private int _coldEnrichmentPercentageMinus20;
        public int ColdEnrichmentPercentageMinus20
        {
            get => _coldEnrichmentPercentageMinus20;
            set
            {
                // The value is an int, so the difference is a whole number and the 0.1 test only
                // skips an exactly equal value: 5 to 5 is skipped, 5 to 6 notifies.
                if (Math.Abs(_coldEnrichmentPercentageMinus20 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichmentPercentageMinus20 = value;
                this.RaisePropertyChanged("ColdEnrichmentPercentageMinus20");
            }
        }
        private int _coldEnrichmentPercentage0;
        public int ColdEnrichmentPercentage0
        {
            get => _coldEnrichmentPercentage0;
            set
            {
                if (Math.Abs(_coldEnrichmentPercentage0 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichmentPercentage0 = value;
                this.RaisePropertyChanged("ColdEnrichmentPercentage0");
            }
        }

        private int _coldEnrichmentPercentage20;
        public int ColdEnrichmentPercentage20
        {
            get => _coldEnrichmentPercentage20;
            set
            {
                if (Math.Abs(_coldEnrichmentPercentage20 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichmentPercentage20 = value;
                this.RaisePropertyChanged("ColdEnrichmentPercentage20");
            }
        }

        private int _coldEnrichmentPercentage40;
        public int ColdEnrichmentPercentage40
        {
            get => _coldEnrichmentPercentage40;
            set
            {
                if (Math.Abs(_coldEnrichmentPercentage40 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichmentPercentage40 = value;
                this.RaisePropertyChanged("ColdEnrichmentPercentage40");
            }
        }

        private int _coldEnrichmentPercentage60;
        public int ColdEnrichmentPercentage60
        {
            get => _coldEnrichmentPercentage60;
            set
            {
                if (Math.Abs(_coldEnrichmentPercentage60 - value) < 0.1)
                {
                    return;
                }
                _coldEnrichmentPercentage60 = value;
                this.RaisePropertyChanged("ColdEnrichmentPercentage60");
            }
        }


        /// <summary>
        /// MemberwiseClone in Copy hands this same log instance to every copy.
        /// </summary>
        private _123Helpers.SystemLog _log = new _123Helpers.SystemLog(typeof(InjectionCurve));

        public InjectionCurve Copy()
        {
            // MemberwiseClone copies all the scalar settings. Points is then replaced with a new
            // collection of point copies, so editing the copy's grid leaves the original's points
            // untouched.
            var copy = (InjectionCurve)this.MemberwiseClone();
            copy.Points = new ObservableCollection<InjectionCurvePoint>();
            foreach (var point in this.Points)
            {
                copy.Points.Add(point.Copy());
            }
            return copy;
        }

        public bool Validate()
        {
            var isValid = true;
            foreach (var point in this.Points)
            {
            }
            return isValid;
        }

        /// <summary>
        /// Duplicate column and row pairs are not rejected; a duplicate makes GetPoint throw for
        /// that cell. The new point starts with RPM, vacuum and Time at 0, so an RPM of 0.05 is
        /// ignored by the setter's 0.1 tolerance and stays 0.
        /// </summary>
        public InjectionCurvePoint AddPoint(int column, int rownr, double rpm, double vacuum)
        {
            var point = new InjectionCurvePoint();
            point.Column = column;
            point.Row = rownr;
            point.RPM = rpm;
            point.Vacuum = vacuum;

            this.Points.Add(point);

            return point;
        }

        public InjectionCurvePoint GetPoint(int column, int rownr)
        {
            // SingleOrDefault returns null when no point matches, which is turned into an
            // Exception naming the coordinates. If two points share the coordinates,
            // SingleOrDefault itself throws InvalidOperationException.
            var cp = this.Points.SingleOrDefault(x => x.Column == column && x.Row == rownr);
            if (cp == null)
            {
                throw new Exception("No point found for column " + column + " row " + rownr);
            }
            return cp;
        }

        /// <summary>
        /// A point that is not in the collection leaves it unchanged; Remove's result is ignored.
        /// </summary>
        public void RemovePoint(InjectionCurvePoint pPoint)
        {
            this.Points.Remove(pPoint);
        }

        public void ClearPoints()
        {
            this.Points.Clear();
        }

        public void PrintCurve()
        {
            _log.Debug("IgnitionCurve: " + this.Nr);
            _log.Debug("Points: " + this.Points.Count);
            // Takes a snapshot so every row query scans one fixed list.
            var allpoints = this.Points.ToList();
            // Rows are printed from NrRows - 1 down to 0, so the highest row comes first. Points
            // whose Row is outside that range show up only in the per-point listing below.
            for (var i = this.NrRows - 1; i >= 0; i--)
            {
                var cols = allpoints.Where(x => x.Row == i).OrderBy(x => x.Column);
                string cs = string.Empty;
                foreach (var c in cols)
                {
                    // Each cell prints the flag as 1 or 0, then Time to one decimal, then a
                    // separator. A row holding (closed, 2.5) and (open, 3.0) prints "1 2.5 - 0 3.0
                    // - ".
                    cs = cs + (c.ClosedLoop ? "1" : "0") + " " + c.Time.ToString("0.0") + " - ";
                }
                _log.Debug(cs);
            }

            // Lists every point with its coordinates in collection order, including any that the
            // row loop skipped.
            foreach (var p in this.Points)
            {
                _log.Debug("(" + p.Column + "," + p.Row + "): " + (p.ClosedLoop ? "1" : "0") + " " + p.Time.ToString("0.0"));
            }
        }

        /// <summary>
        /// Padding an empty string yields count spaces, so Indent(4) returns four spaces; a
        /// negative count makes PadLeft throw ArgumentOutOfRangeException.
        /// </summary>
        public static string Indent(int count)
        {
            return "".PadLeft(count);
        }

    }

    /// <summary>
    /// The debugger shows a point by its coordinates, values and flag instead of its type name.
    /// </summary>
    [DebuggerDisplay("CurvePoint {Column} {Row} {RPM} {Vacuum} {Time} {ClosedLoop}")]
    public class InjectionCurvePoint : BaseObject
    {
        /// <summary>
        /// Plain auto-properties with no change notification, unlike the value properties below.
        /// </summary>
        public int Column { get; set; }
        public int Row { get; set; }

        private double _rpm;
        public double RPM
        {
            get => _rpm;
            set
            {
                // Changes under 0.1 are dropped: with RPM at 1000, setting 1000.05 keeps 1000 and
                // raises no event.
                if (Math.Abs(_rpm - value) < 0.1)
                {
                    return;
                }
                _rpm = value;
                this.RaisePropertyChanged("RPM");
            }
        }


        private double _vacuum;
        public double Vacuum
        {
            get => _vacuum;
            set
            {
                // Vacuum uses the same 0.1 tolerance as RPM.
                if (Math.Abs(_vacuum - value) < 0.1)
                {
                    return;
                }
                _vacuum = value;
                this.RaisePropertyChanged("Vacuum");
            }
        }

        private double _time;
        public double Time
        {
            get => _time;
            set
            {
                // Time also uses 0.1, so finer steps never reach the stored value or the
                // one-decimal print in PrintCurve.
                if (Math.Abs(_time - value) < 0.1)
                {
                    return;
                }
                _time = value;
                this.RaisePropertyChanged("Time");
            }
        }


        private bool _closedLoop;
        public bool ClosedLoop
        {
            get => _closedLoop;
            set
            {
                // Flags compare exactly, so PropertyChanged fires only on a real toggle.
                if (_closedLoop == value)
                {
                    return;
                }
                _closedLoop = value;
                this.RaisePropertyChanged("ClosedLoop");
            }
        }

        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value)
                {
                    return;
                }
                _isActive = value;
                this.RaisePropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// MemberwiseClone is enough for the fields declared here, since all of them are ints,
        /// doubles or bools, so the copy's values change independently of the original's.
        /// </summary>
        public InjectionCurvePoint Copy()
        {
            return (InjectionCurvePoint)this.MemberwiseClone();
        }
    }
}
