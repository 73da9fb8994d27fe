using _123Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace _melnoTia.Model
{
    /// <summary>
    /// One ignition curve of a timing, its points ordered by X. An advance curve gives degrees
    /// against RPM; a vacuum curve gives degrees against manifold pressure (0 to 200, with retard,
    /// negative degrees, above 100). In the unit's memory timing N starts at (N - 1) * 0x100; the
    /// advance pairs start at byte 2 of line 0, the vacuum pairs at byte 2 of line 2.
    /// </summary>
    public class IgnitionCurve : BaseObject
    {
        public const int MaxNrPoints = 10;

        public const int MaxRPM = 8000;
        public const int MinRPM = 0;

        public const int MaxRPMDegrees = 50;
        public const int MinRPMDegrees = 0;

        public const int MaxVacuum = 200;
        public const int MinVacuum = 0;

        public const int MaxVacuumDegreesBelow100 = 20;
        public const int MinVacuumDegreesBelow100 = 0;
        public const int MaxVacuumDegreesAbove100 = 0;
        public const int MinVacuumDegreesAbove100 = -20;

        private readonly SystemLog _log = new SystemLog(typeof(IgnitionCurve));

        public IgnitionCurve(IgnitionCurveType type, int nr)
        {
            this.Type = type;
            this.Nr = nr;
            this.Points = new ObservableCollection<IgnitionCurvePoint>();
        }

        public IgnitionCurveType Type { get; private set; }

        public int Nr { get; private set; }

        public ObservableCollection<IgnitionCurvePoint> Points { get; private set; }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// The points in the order the unit stores them.
        /// </summary>
        public List<IgnitionCurvePoint> ValidationPoints => this.Points.OrderBy(p => p.XValue).ToList();

        /// <summary>
        /// Address of the curve's line in the unit's memory.
        /// </summary>
        public int OffsetRom => (this.Nr - 1) * 0x100 + (this.Type == IgnitionCurveType.Advance ? 0x00 : 0x20);

        public int MaxXValue => this.Type == IgnitionCurveType.Advance ? MaxRPM : MaxVacuum;

        /// <summary>
        /// Inserts the point after the points with a lower or equal X, and renumbers them.
        /// </summary>
        public IgnitionCurvePoint InsertPoint(int xValue, double degrees, bool isNew)
        {
            var point = new IgnitionCurvePoint { XValue = xValue, Degrees = degrees, IsNew = isNew };
            var index = this.Points.Count(p => p.XValue <= xValue);
            this.Points.Insert(index, point);
            this.Renumber();
            return point;
        }

        public void RemovePoint(IgnitionCurvePoint point)
        {
            this.Points.Remove(point);
            this.Renumber();
        }

        /// <summary>
        /// Puts the points back in X order after an X value was edited.
        /// </summary>
        public void Sort()
        {
            var sorted = this.ValidationPoints;
            for (var i = 0; i < sorted.Count; i++)
            {
                var index = this.Points.IndexOf(sorted[i]);
                if (index != i)
                {
                    this.Points.Move(index, i);
                }
            }
            this.Renumber();
        }

        public void ClearPoints()
        {
            this.Points.Clear();
        }

        public IgnitionCurve Copy()
        {
            var copy = new IgnitionCurve(this.Type, this.Nr);
            foreach (var point in this.Points)
            {
                copy.Points.Add(point.Copy());
            }
            return copy;
        }

        /// <summary>
        /// True when the number of points differs, or a point differs in X or by 0.05 degrees or
        /// more.
        /// </summary>
        public bool IsDifferent(IgnitionCurve other)
        {
            if (other == null || other.Points.Count != this.Points.Count)
            {
                return true;
            }
            return this.Points.Zip(other.Points, (a, b) => a.XValue != b.XValue || Math.Abs(a.Degrees - b.Degrees) >= 0.05).Any(d => d);
        }

        /// <summary>
        /// The curve needs 2 to 10 points in rising X order, ending at the highest X (8000 RPM or
        /// pressure 200), each point within the limits of its curve type. ErrorMessage tells the
        /// first rule broken, and is empty when the curve is valid.
        /// </summary>
        public bool Validate()
        {
            this.ErrorMessage = this.GetError();
            return this.ErrorMessage == string.Empty;
        }

        private string GetError()
        {
            var name = this.Type == IgnitionCurveType.Advance ? "Advance curve" : "Vacuum curve";
            var points = this.Points;
            if (points.Count < 2)
            {
                return name + ": at least 2 points are needed";
            }
            if (points.Count > MaxNrPoints)
            {
                return name + ": at most " + MaxNrPoints + " points are allowed";
            }
            for (var i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var no = i + 1;
                if (point.XValue < 0 || point.XValue > this.MaxXValue)
                {
                    return name + ": point " + no + " not within 0 and " + this.MaxXValue;
                }
                if (i > 0 && point.XValue <= points[i - 1].XValue)
                {
                    return name + ": point " + no + " must be higher than point " + i;
                }
                if (point.Degrees < GetMinDegrees(this.Type, point.XValue) || point.Degrees > GetMaxDegrees(this.Type, point.XValue))
                {
                    return name + ": degrees of point " + no + " not within " + GetMinDegrees(this.Type, point.XValue) + " and " + GetMaxDegrees(this.Type, point.XValue);
                }
            }
            if (points[points.Count - 1].XValue != this.MaxXValue)
            {
                return name + ": the last point must be at " + this.MaxXValue;
            }
            return string.Empty;
        }

        /// <summary>
        /// The degrees a curve of this type allows at the given X.
        /// </summary>
        public static int GetMinDegrees(IgnitionCurveType type, int xValue)
        {
            if (type == IgnitionCurveType.Advance)
            {
                return MinRPMDegrees;
            }
            return xValue > 100 ? MinVacuumDegreesAbove100 : MinVacuumDegreesBelow100;
        }

        public static int GetMaxDegrees(IgnitionCurveType type, int xValue)
        {
            if (type == IgnitionCurveType.Advance)
            {
                return MaxRPMDegrees;
            }
            return xValue > 100 ? MaxVacuumDegreesAbove100 : MaxVacuumDegreesBelow100;
        }

        public void Print(string title, int indent)
        {
            var prefix = "".PadLeft(indent);
            _log.Debug(prefix + title + this.Type + " curve " + this.Nr + ", points: " + this.Points.Count);
            foreach (var point in this.Points)
            {
                _log.Debug(prefix + "".PadLeft(indent) + point.Index + ": " + point.XValue + " " + point.Degrees.ToString("0.0"));
            }
        }

        private void Renumber()
        {
            for (var i = 0; i < this.Points.Count; i++)
            {
                this.Points[i].Index = i;
            }
        }
    }

    /// <summary>
    /// One point of an ignition curve: X is RPM or manifold pressure, Degrees the advance there.
    /// IsNew marks a point added while editing.
    /// </summary>
    [DebuggerDisplay("CurvePoint {Index} {XValue} {Degrees}")]
    public class IgnitionCurvePoint : BaseObject
    {
        private int _index;
        private int _xValue;
        private double _degrees;

        public int Index
        {
            get => _index;
            set => RaiseAndSetIfChanged(ref _index, value);
        }

        public int XValue
        {
            get => _xValue;
            set => RaiseAndSetIfChanged(ref _xValue, value);
        }

        public double Degrees
        {
            get => _degrees;
            set => RaiseAndSetIfChanged(ref _degrees, value);
        }

        public bool IsNew { get; set; }

        public IgnitionCurvePoint Copy()
        {
            return new IgnitionCurvePoint { Index = this.Index, XValue = this.XValue, Degrees = this.Degrees, IsNew = this.IsNew };
        }
    }
}
