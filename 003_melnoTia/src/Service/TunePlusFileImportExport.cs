/*
 * Converts an IgnitionTiming to and from an XML document with a Tune root. FromXml reads an
 * optional Description element and requires IgnitionCurves with both AdvanceCurve and VacuumCurve.
 * ToXml writes the same element names, so its output can be read back by FromXml. The one
 * difference is the date, which ToXml writes with only year, month and day.
 */
using System;
using System.Xml.Linq;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    public class TunePlusFileImportExport
    {
        private static readonly SystemLog _log = new SystemLog(typeof(TunePlusFileImportExport));

        /// <summary>
        /// The curve number is given to both curves and to the timing itself, so one file can be
        /// loaded as any curve slot.
        /// </summary>
        public IgnitionTiming FromXml(string xml, int curveNr = 1)
        {
            try
            {
                // Parse errors, and errors from the value helpers, are caught below, logged, and
                // turned into a null result.
                var tune = XDocument.Parse(xml).Element(XName.Get("Tune"));
                if (tune == null)
                {
                    return null;
                }

                // The description stays at its defaults if the element is missing; it is optional,
                // unlike the curve elements.
                var description = new TunePlusDescription();
                var descriptionElement = tune.Element(XName.Get("Description"));
                if (descriptionElement != null)
                {
                    description.Author = descriptionElement.StringValue("Author");
                    description.Brand = descriptionElement.StringValue("Brand");
                    description.Model = descriptionElement.StringValue("Model");
                    description.Engine = descriptionElement.StringValue("Engine");
                    description.Comments = descriptionElement.StringValue("Comments");
                    description.DateModified = descriptionElement.DateTimeValue("DateModified");
                }

                // -1 marks a value that was not read. A timing is returned only if both values
                // differ from -1.
                var maxRPM = -1;
                var startVacuumRPM = -1;
                IgnitionCurve advanceCurve = null;
                IgnitionCurve vacuumCurve = null;

                var ignitionCurves = tune.Element(XName.Get("IgnitionCurves"));
                if (ignitionCurves == null)
                {
                    return null;
                }

                var advanceCurveElement = ignitionCurves.Element(XName.Get("AdvanceCurve"));
                if (advanceCurveElement == null)
                {
                    return null;
                }

                // Points are inserted in the order the elements appear in the document.
                advanceCurve = new IgnitionCurve(IgnitionCurveType.Advance, curveNr);
                maxRPM = advanceCurveElement.IntValue("MaxRPM");
                foreach (var element in advanceCurveElement.Elements(XName.Get("AdvancePoint")))
                {
                    var rpm = element.IntValue("RPM");
                    var advance = element.DoubleValue("AdvanceDegrees");
                    advanceCurve.InsertPoint(rpm, advance, false);
                }

                var vacuumCurveElement = ignitionCurves.Element(XName.Get("VacuumCurve"));
                if (vacuumCurveElement == null)
                {
                    return null;
                }

                vacuumCurve = new IgnitionCurve(IgnitionCurveType.Vacuum, curveNr);
                // The StartMAP element feeds StartVacuumRPM, matching the name ToXml writes for
                // that property.
                startVacuumRPM = vacuumCurveElement.IntValue("StartMAP");
                foreach (var element in vacuumCurveElement.Elements(XName.Get("VacuumPoint")))
                {
                    // The vacuum x value is read from "kP", the same element name ToXml writes for
                    // a vacuum point's XValue.
                    var pressure = element.IntValue("kP");
                    var advance = element.DoubleValue("VacuumDegrees");
                    vacuumCurve.InsertPoint(pressure, advance, false);
                }

                // If either bound still equals -1, the method falls through to the null return
                // below, just as if an element were missing.
                if (maxRPM != -1 && startVacuumRPM != -1)
                {
                    return new IgnitionTiming(curveNr, advanceCurve, vacuumCurve)
                    {
                        MaxRPM = maxRPM,
                        StartVacuumRPM = startVacuumRPM,
                        Description = description
                    };
                }
            }
            catch (Exception e)
            {
                _log.Error("Error parsing ignition timing xml: ", e);
            }

            return null;
        }

        /// <summary>
        /// Creates an ignition timing xml
        /// </summary>
        public static string ToXml(IgnitionTiming timing)
        {
            var tune = new XElement(XName.Get("Tune"));

            var description = timing.Description;
            if (description != null)
            {
                var descriptionElement = new XElement(XName.Get("Description"));
                descriptionElement.AddElement("Author", description.Author);
                descriptionElement.AddElement("Brand", description.Brand);
                descriptionElement.AddElement("Model", description.Model);
                descriptionElement.AddElement("Engine", description.Engine);
                descriptionElement.AddElement("Comments", description.Comments);
                // Only the date part is written, so any time of day in DateModified is lost on a
                // round trip.
                descriptionElement.AddElement("DateModified", description.DateModified.ToString("yyyy-MM-dd"));
                tune.Add(descriptionElement);
            }

            var ignitionCurves = new XElement(XName.Get("IgnitionCurves"));

            var advanceCurveElement = new XElement(XName.Get("AdvanceCurve"));
            // MaxRPM sits inside AdvanceCurve and StartVacuumRPM inside VacuumCurve, which is
            // where FromXml looks for them.
            advanceCurveElement.AddElement("MaxRPM", timing.MaxRPM);
            foreach (var point in timing.AdvanceCurve.Points)
            {
                var pointElement = new XElement(XName.Get("AdvancePoint"));
                pointElement.AddElement("RPM", point.XValue);
                pointElement.AddElement("AdvanceDegrees", point.Degrees);
                advanceCurveElement.Add(pointElement);
            }

            ignitionCurves.Add(advanceCurveElement);

            var vacuumCurveElement = new XElement(XName.Get("VacuumCurve"));
            vacuumCurveElement.AddElement("StartMAP", timing.StartVacuumRPM);
            foreach (var point in timing.VacuumCurve.Points)
            {
                var pointElement = new XElement(XName.Get("VacuumPoint"));
                pointElement.AddElement("kP", point.XValue);
                pointElement.AddElement("VacuumDegrees", point.Degrees);
                vacuumCurveElement.Add(pointElement);
            }

            ignitionCurves.Add(vacuumCurveElement);

            tune.Add(ignitionCurves);
            return new XDocument(new XDeclaration("1.0", "utf-8", "yes"), tune).ToString();
        }
    }
}
