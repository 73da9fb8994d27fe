/*
 * Builds an OxyPlot model that shows one ignition curve. The model has a fixed, non-interactive
 * pair of linear axes styled from AppStyles and a single line series made from the curve's points.
 * The axis ranges depend on the curve type. Points flagged IsNew are left out of the series.
 */
using OxyPlot;
using OxyPlot.Axes;
using _melnoTia.Model;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using OxyPlot.Xamarin.Forms.Platform.Android;

namespace _melnoTia.Service
{
    public class OxyPlotHelper
    {
        public static PlotModel CreatePlotModel(IgnitionCurveType type, IgnitionCurve curve)
        {
            OxyColor colorBackground = OxyColorHelper.FromColor(AppStyles.CurveBackgroundColor);
            OxyColor colorAxis = OxyColorHelper.FromColor(AppStyles.CurveAxisColor);
            OxyColor colorMajorGridline = OxyColorHelper.FromColor(AppStyles.CurveMajorGridColor);
            OxyColor colorMinorGridline = OxyColorHelper.FromColor(AppStyles.CurveMinorGridColor);
            OxyColor colorCurveLine = OxyColorHelper.FromColor(AppStyles.CurveLineColor);

            PlotModel model = new PlotModel();

            model.Padding = new OxyThickness(10, 0, 20, 0);

            // Pan and zoom are turned off on both axes so the view stays on the fixed range set
            // further down.
            LinearAxis plotAxisX = new LinearAxis
            {
                TextColor = colorAxis,
                TicklineColor = colorAxis,
                AxislineColor = colorAxis,
                Position = AxisPosition.Bottom,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                MajorGridlineColor = colorMajorGridline,
                MinorGridlineColor = colorMinorGridline,
                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            model.Axes.Add(plotAxisX);

            LinearAxis plotAxisY = new LinearAxis
            {
                TextColor = colorAxis,
                TicklineColor = colorAxis,
                AxislineColor = colorAxis,
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                MajorGridlineColor = colorMajorGridline,
                MinorGridlineColor = colorMinorGridline,

                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            model.Axes.Add(plotAxisY);

            model.PlotAreaBorderColor = colorAxis;
            model.TextColor = colorAxis;
            model.Background = colorBackground;

            // Advance curves plot RPM against degrees within the IgnitionCurve limits. A type
            // other than Advance or Vacuum leaves the ranges unset, so OxyPlot derives them from
            // the data.
            if (type == IgnitionCurveType.Advance)
            {
                plotAxisX.Minimum = IgnitionCurve.MinRPM;
                plotAxisX.Maximum = IgnitionCurve.MaxRPM;

                plotAxisY.Minimum = IgnitionCurve.MinRPMDegrees;
                plotAxisY.Maximum = IgnitionCurve.MaxRPMDegrees;
            }

            // Vacuum curves use the vacuum range on X, and on Y they span MinVacuumDegreesAbove100
            // to MaxVacuumDegreesBelow100.
            if (type == IgnitionCurveType.Vacuum)
            {
                plotAxisX.Minimum = IgnitionCurve.MinVacuum;
                plotAxisX.Maximum = IgnitionCurve.MaxVacuum;

                plotAxisY.Minimum = IgnitionCurve.MinVacuumDegreesAbove100;
                plotAxisY.Maximum = IgnitionCurve.MaxVacuumDegreesBelow100;
            }

            // White circle markers on each vertex show the individual curve points on top of the
            // thick line.
            LineSeries lineSeries = new LineSeries()
            {
                Color = colorCurveLine,
                StrokeThickness = 4,

                MarkerType = MarkerType.Circle,
                MarkerSize = 6,
                MarkerFill = OxyColors.White,
                MarkerStroke = OxyColors.DarkGray,
                MarkerStrokeThickness = 2.5
            };

            // A null curve yields an empty series, so only the axes and grid are drawn. Points are
            // added in list order, and the line joins them in that order.
            if (curve != null)
            {
                foreach (IgnitionCurvePoint point in curve.Points)
                {
                    if (!point.IsNew)
                    {
                        lineSeries.Points.Add(new DataPoint(point.XValue, point.Degrees));
                    }
                }
            }

            // Add the series to the plot model.
            model.Series.Add(lineSeries);

            return model;
        }
    }
}
