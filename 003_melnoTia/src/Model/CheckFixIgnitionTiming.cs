using System;
using System.Linq;

namespace _melnoTia.Model
{
    /// <summary>
    /// Repairs a timing read from the unit that breaks the curve rules, for instance the unset
    /// memory of a new unit.
    /// </summary>
    public static class CheckFixIgnitionTiming
    {
        /// <summary>
        /// Returns null when the timing is missing or valid; otherwise a valid copy: limits
        /// clamped, points kept once per X within range and within their degree limits, at most
        /// 10 points, and the curve ending at its highest X.
        /// </summary>
        public static IgnitionTiming Execute(IgnitionTiming timing)
        {
            if (timing == null || timing.Validate())
            {
                return null;
            }

            var fix = timing.Copy();
            fix.MaxRPM = Math.Max(IgnitionTiming.MinLimitRPM, Math.Min(IgnitionTiming.MaxLimitRPM, timing.MaxRPM));
            fix.StartVacuumRPM = Math.Max(IgnitionTiming.MinRPMStartVacuum, Math.Min(IgnitionTiming.MaxRPMStartVacuum, timing.StartVacuumRPM));
            Fix(fix.AdvanceCurve);
            Fix(fix.VacuumCurve);
            return fix;
        }

        private static void Fix(IgnitionCurve curve)
        {
            var points = curve.ValidationPoints
                .Where(p => p.XValue >= 0 && p.XValue <= curve.MaxXValue)
                .GroupBy(p => p.XValue)
                .Select(g => g.First())
                .Take(IgnitionCurve.MaxNrPoints)
                .ToList();
            if (points.Count == 0 || points[points.Count - 1].XValue != curve.MaxXValue)
            {
                if (points.Count == IgnitionCurve.MaxNrPoints)
                {
                    points.RemoveAt(points.Count - 1);
                }
                var last = points.Count > 0 ? points[points.Count - 1].Degrees : 0;
                points.Add(new IgnitionCurvePoint { XValue = curve.MaxXValue, Degrees = last });
            }
            if (points.Count < 2)
            {
                points.Insert(0, new IgnitionCurvePoint { XValue = 0, Degrees = 0 });
            }

            curve.ClearPoints();
            foreach (var point in points)
            {
                var degrees = Math.Max(IgnitionCurve.GetMinDegrees(curve.Type, point.XValue), Math.Min(IgnitionCurve.GetMaxDegrees(curve.Type, point.XValue), point.Degrees));
                curve.InsertPoint(point.XValue, degrees, false);
            }
        }
    }
}
