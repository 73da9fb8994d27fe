/*
 * Builds a page showing one ignition timing tune. It has a row of buttons bound to file and device
 * commands, a file-information field, and two sections for the advance and MAP curves, each with a
 * chart and an HTML points table. Property changes from the view model are moved onto the main
 * thread and redraw the charts and tables. Appearing draws the curve once, if no chart has a model
 * yet, and then starts the view model; disappearing stops it. The file also holds a list cell for
 * curve files, three label styles, and the web view that renders a curve's points as an HTML
 * table.
 */
using Xamarin.Forms;
using OxyPlot.Series;
using _melnoTia.ViewModels;
using System.ComponentModel;
using _123Helpers;
using _melnoTia.Views;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using _123FormsControls;
using ImageButton = _123FormsControls.ImageButton;
using System.Globalization;
using _melnoTia.Model;

namespace _melnoTia
{
    public class CurveOverviewPage : BaseContentPage<CurveOverviewViewModel>
    {
        /// <summary>
        /// Static, so every instance of the page writes to one logger.
        /// </summary>
        private static SystemLog _log = new SystemLog(typeof(CurveOverviewPage));

        private CurveInformationField _curveInformationField;
        private PlotView _advanceChart, _vacuumChart;
        private CurvePointsTable _advancePointsTable, _vacuumPointsTable;
        /// <summary>
        /// Created in the constructor and kept as fields; the chart and table fields are later
        /// filled by ShowCurve.
        /// </summary>
        private Button _storeCurve, _readCurve, _openCurveFile, _saveCurveFile, _editAdvanceCurveButton,  _editVacuumCurveButton;

        public CurveOverviewPage (CurveOverviewViewModel curveOverviewVm)
        {
            // Set first, because the ViewModel property is read later by the file-information
            // callback and by the property-change handler.
            ViewModel = curveOverviewVm;

            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // only iOS gets 20 units of top padding.
            Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            NavigationPage.SetHasNavigationBar (this, false);

            var buttonRow = new Frame { Style = SharedStyles.GetStyle(SharedStylesEnum.FrameStandard) };
            var actionButtons = CreateActionsLayout ();
            // Shared width for the four image buttons, so each one fills a fixed slot in its
            // auto-sized grid column.
            var buttonWidth = 60;

            // The right margin of 5 spaces this button from the next one in the same group.
            _openCurveFile = new ImageButton("Files", "curve_list.png") { HorizontalOptions = LayoutOptions.Start, Command = curveOverviewVm.OpenFileCurveCommand, WidthRequest = buttonWidth, Margin = new Thickness(0,0,5,0) };
            _saveCurveFile = new ImageButton("Save file", "curve_save.png") { HorizontalOptions = LayoutOptions.Start, Command = curveOverviewVm.SaveFileCurveCommand, WidthRequest = buttonWidth };
            _readCurve = new ImageButton("Read", "curve_read.png") { HorizontalOptions = LayoutOptions.End, Command = curveOverviewVm.ReadCurveCommand, WidthRequest = buttonWidth, Margin = new Thickness(0,0,5,0) };
            _storeCurve = new ImageButton("Write", "curve_write.png") { HorizontalOptions = LayoutOptions.End,  Command = curveOverviewVm.StoreCurveCommand, WidthRequest = buttonWidth };

            // Columns 0, 1, 3 and 4 are used and column 2 is the star column left empty; it takes
            // the spare width, so Files and Save sit at the left edge and Read and Write at the
            // right.
            actionButtons.Children.Add (_openCurveFile, 0, 0);
            actionButtons.Children.Add (_saveCurveFile, 1, 0);
            actionButtons.Children.Add (_readCurve, 3, 0);
            actionButtons.Children.Add (_storeCurve, 4, 0);
            
            buttonRow.Content = actionButtons;

            var fileFrame = new Frame { Style = SharedStyles.GetStyle(SharedStylesEnum.FrameStandard) };
            var fileLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            var fileTitle = new Label { Text = "File information", Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabel) };

            // The callback reads ViewModel when the field invokes it, not when the page is built,
            // and runs the command with a null parameter.
            _curveInformationField = new CurveInformationField(() => { ViewModel.EditCurveInformationCommand.Execute(null); });

            fileLayout.Children.Add(fileTitle);
            fileLayout.Children.Add(_curveInformationField);
            fileFrame.Content = fileLayout;

            var advanceFrame = new Frame { Style = SharedStyles.GetStyle(SharedStylesEnum.FrameStandard) };
            var advanceLayout = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            var advanceTitle = new Label { Text = "Advance curve", Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabel) };
            // InputTransparent stops the chart from taking touch input; the fixed height of 200
            // keeps the chart visible before the plot model is measured.
            _advanceChart  = new PlotView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 200, InputTransparent = true, Margin = new Thickness(0, 5, 0, 0) };
            _advancePointsTable = new CurvePointsTable { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            _editAdvanceCurveButton = new ButtonExt { Text = "Edit advance curve", Style = SharedStyles.GetStyle(SharedStylesEnum.ActionButton), HorizontalOptions = LayoutOptions.End, Command = curveOverviewVm.EditAdvanceCurveCommand };

            advanceLayout.Children.Add(advanceTitle);
            advanceLayout.Children.Add(_advanceChart);
            advanceLayout.Children.Add(_advancePointsTable);
            advanceLayout.Children.Add(_editAdvanceCurveButton);

            advanceFrame.Content = advanceLayout;

            var vacuumFrame = new Frame { Style = SharedStyles.GetStyle(SharedStylesEnum.FrameStandard) };
            var vacuumLayout = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            var vacuumTitle = new Label { Text = "MAP curve", Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabel) };
            _vacuumChart  = new PlotView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 200, InputTransparent = true, Margin = new Thickness(0, 5, 0, 0) };
            _vacuumPointsTable = new CurvePointsTable { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            _editVacuumCurveButton = new ButtonExt { Text = "Edit MAP curve", Style = SharedStyles.GetStyle(SharedStylesEnum.ActionButton), HorizontalOptions = LayoutOptions.End, Command = curveOverviewVm.EditVacuumCurveCommand };

            vacuumLayout.Children.Add(vacuumTitle);
            vacuumLayout.Children.Add(_vacuumChart);
            vacuumLayout.Children.Add(_vacuumPointsTable);
            vacuumLayout.Children.Add(_editVacuumCurveButton);

            vacuumFrame.Content = vacuumLayout;

            // Stacks the sections top to bottom: buttons, file information, advance curve, then
            // MAP curve.
            var main = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Fill };
            main.Children.Add (buttonRow);
            main.Children.Add (fileFrame);
            main.Children.Add (advanceFrame);
            main.Children.Add (vacuumFrame);

            // Wrapped in a scroll view because the stacked sections can be taller than the screen.
            var scroll = new ScrollView { Content = main };

            Content = scroll;
        }
        
        /// <summary>
        /// Handles only two property names and ignores all others; the work is queued on the main
        /// thread because it replaces chart models and web view content.
        /// </summary>
        protected override void OnViewModelPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread (delegate {
                switch (e.PropertyName)
                {
                    case "DisplayCurve" : 
                    {                
                        ShowCurve (ViewModel.DisplayCurve);
                        // The null-conditional reads pass null for the file when no file view
                        // model is set, and null for the description when no curve is shown.
                        _curveInformationField.LoadData(ViewModel.Tune, ViewModel.CurveFileViewModel?.File, ViewModel.DisplayCurve?.Description);
                        break;
                    }
                    // A file change refreshes only the information field; the charts and tables
                    // keep the curve they already show.
                    case "CurveFileViewModel" : 
                    {
                        // Make the textentry update also...
                        _curveInformationField.LoadData(ViewModel.Tune, ViewModel.CurveFileViewModel?.File, ViewModel.DisplayCurve?.Description); 
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// The charts take their plot models from the view model, not from the argument, while the
        /// two tables are built from the argument, with true selecting the advance curve and false
        /// the vacuum curve.
        /// </summary>
        public void ShowCurve (IgnitionTiming ignitionTiming) 
        {
            // A null timing is logged as curve number -1.
            var curveNo = ignitionTiming != null ? ignitionTiming.No : -1;

            _log.Trace ("ShowCurve: " + curveNo);

            _advanceChart.Model = ViewModel.AdvanceCurvePlot;
            _advancePointsTable.LoadCurve(ignitionTiming, true);

            _vacuumChart.Model = ViewModel.VacuumCurvePlot;           
            _vacuumPointsTable.LoadCurve(ignitionTiming, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing ();
                      
            _log.Trace ("Tuning page appearing");

            // A null chart model means ShowCurve has not run yet, so the curve is drawn only on
            // first appearance; later updates come through property changes.
            if (_advanceChart.Model == null) 
            {                
                ShowCurve (ViewModel.DisplayCurve);  
            }    

            // Called after the first draw; OnDisappearing calls Stop to pair with it.
            ViewModel.Start();
        }

        protected override void OnDisappearing ()
        {
            base.OnDisappearing ();

            _log.Trace ("Tuning page disappearing");

            ViewModel.Stop();
        }

        /// <summary>
        /// Builds the single-row, five-column grid used for the action buttons, with auto, auto,
        /// star, auto and auto widths and no spacing.
        /// </summary>
        private Grid CreateActionsLayout ()
        {
            var grid = new Grid {                
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                Padding = 0,
                RowSpacing = Device.OnPlatform(0,0,0)
            };
            
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });   
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); 
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });   
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });             
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });       
 
            return grid;
        }
    }

    /// <summary>
    /// List cell for a CurveFileViewModel: the number sits in a narrow left column and a stack of
    /// file name, brand and engine, comments and modified date sits to its right.
    /// </summary>
    public class CurveFileViewCell : ViewCell
    {
        SystemLog _log = new SystemLog(typeof(CurveFileViewCell));
        private Label _noLabel, _fileNameLabel, _brandModelEngineLabel, _commentsLabel, _modifiedLabel;

        public CurveFileViewCell()
        {
            // Used both as the label's minimum width and as the absolute width of the first grid
            // column, so the two always match.
            var leftNoLabelWidth = 18;
            _noLabel = new Label { Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabelBlack), HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Start, MinimumWidthRequest = leftNoLabelWidth, Margin = new Thickness(0,5,0,0) };

            _fileNameLabel = new TitleLabel { Margin = new Thickness(0, 5, 0, 0) };
            _brandModelEngineLabel = new SubTitleLabel { Margin = new Thickness(5, 0, 0, 0) };
            _commentsLabel = new SubTitleLabel { Margin = new Thickness(5, 0, 0, 0) };
            _modifiedLabel = new MicroTitleLabel { Margin = new Thickness(5, 0, 0, 5) };

            var labelsLayout = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 0, Margin = 0, Spacing = 3 };
            labelsLayout.Children.Add (_fileNameLabel);
            labelsLayout.Children.Add (_brandModelEngineLabel);
            labelsLayout.Children.Add (_commentsLabel);
            labelsLayout.Children.Add (_modifiedLabel);

            var layout = new Grid { 
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                ColumnSpacing = 10, 
                RowSpacing = 0,
                Padding = 0
            };
            
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Second row with an absolute height of 1; no child is placed in it.
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(leftNoLabelWidth, GridUnitType.Absolute) });   
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });   

            layout.Children.Add (_noLabel, 0, 0);
            layout.Children.Add (labelsLayout, 1, 0);            

            View = layout;

            // Fills the labels each time the binding context changes. A context that is null or
            // not a CurveFileViewModel returns early and leaves the labels as they were.
            BindingContextChanged += (sender, e) => {
                var curveFile = this.BindingContext as CurveFileViewModel;

                if (curveFile == null)
                    return;

                curveFile.PropertyChanged += (o, args) => 
                {
                    // Nothing to update as it is readonly...                
                };

                // Invariant culture, so the number is written the same way in every locale.
                _noLabel.Text = curveFile.No.ToString(CultureInfo.InvariantCulture);
                _fileNameLabel.Text = curveFile.File.FileName;
                _brandModelEngineLabel.Text = curveFile.BrandModelEngine;
                _commentsLabel.Text = curveFile.Comments;
                // Hidden when there are no comments, so the stack leaves no empty line between the
                // engine text and the date.
                _commentsLabel.IsVisible = !string.IsNullOrEmpty(curveFile.Comments);
                _modifiedLabel.Text = curveFile.DateModifiedTxt;
            };
        }
    }

    /// <summary>
    /// Applies the shared black title style, then sets bold on top of it.
    /// </summary>
    public class TitleLabel : Label
    {
        public TitleLabel() : base ()
        {
            Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabelBlack);
            FontAttributes = FontAttributes.Bold;
        }
    }

    /// <summary>
    /// Uses the shared text colour at the platform's small named font size; MicroTitleLabel below
    /// is the same at the micro size.
    /// </summary>
    public class SubTitleLabel : Label
    {
        public SubTitleLabel() : base ()
        {
            TextColor = SharedStyles.TextColor;
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        }
    }

    public class MicroTitleLabel : Label
    {
        public MicroTitleLabel() : base ()
        {
            TextColor = SharedStyles.TextColor;
            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        }
    }

    /// <summary>
    /// Shows a curve's points by formatting an HTML template and loading it into a transparent web
    /// view.
    /// </summary>
    public class CurvePointsTable : TransparentWebView
    {
        public CurvePointsTable () { 
            // Starting height, replaced by LoadCurve once a curve is loaded.
            HeightRequest = 120;
        }

        /// <summary>
        /// Format placeholders: {0} table and viewport width, {1} x-value header, {2} degrees
        /// header, {3} row markup, {4} limit value, {5} limit label, {6} text colour, {7} border
        /// colour. The CSS braces are doubled so string.Format outputs them as single braces.
        /// </summary>
        static string _html = @"
            <!DOCTYPE html>
            <html>
            <head>
                <title>PointsTable</title>
                <meta name=""viewport"" content=""width={0}; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;""/>
                <style type=""text/css"">
                    body, table, tr, td {{
                        background-color: transparent;
                        font-family: Helvetica;
                        font-size: 16px;
						color: {6};
                    }}
                    td.leftborder {{
                        border-left: 1px solid {7};
                    }}
                    td.leftborder {{
                        border-left: 1px solid {7};
                    }}
                    th {{
                        border-bottom: 1px solid {7};
                    }}
                    td {{
                        text-align      : right;
                        padding-right   : 30px;
                    }}
                </style>
            </head>
            <body bgcolor=transparent>
                <div id=""pointsDiv"">
                    <b>{5}: {4}</b><br/><br/>
                    <table width=""{0}"" border=""0"" cellpadding=""2"" cellspacing=""0"" >
                        <thead>
                            <th>No</th>
                            <th class=""leftborder"">{1}</th>
                            <th class=""leftborder"">{2}</th>
                        </thead>
                        {3}   
                    </table>
                </div>
            </body>
            </html>
";

        /// <summary>
        /// With a null timing, every cell shows "-", and so does the limit value.
        /// </summary>
        public void LoadCurve (IgnitionTiming timing, bool advanceOrVacuum)
        {
            BackgroundColor = Color.Transparent;

            IgnitionCurve curve = timing != null ? (advanceOrVacuum ? timing.AdvanceCurve : timing.VacuumCurve) : null;

            // The column widths add up to the table width: 50+125+125=300 on a phone and
            // 100+250+250=600 elsewhere.
            int standardWidth = Device.Idiom == TargetIdiom.Phone ? 300 : 600;
            int widthNr = Device.Idiom == TargetIdiom.Phone ? 50 : 100;
            int widthXValue = Device.Idiom == TargetIdiom.Phone ? 125 : 250;
            int widthDegrees= Device.Idiom == TargetIdiom.Phone ? 125 : 250;
            
            string points = GetPointsRows(curve, widthNr, widthXValue, widthDegrees);
            string xValueStr = advanceOrVacuum ? "RPM" : "Abs. Pressure\n[kP]";
            // The advance table shows MaxRPM under "RPM limit"; the vacuum table shows
            // StartVacuumRPM under "Starts @ RPM".
            string limitStr = advanceOrVacuum ? "RPM limit" : "Starts @ RPM"; 
            // The text and the borders use the same colour, taken from the shared style as hex.
            string textHexColor = SharedStyles.TextColor.ToHex();
            string borderColor = SharedStyles.TextColor.ToHex();
            string newHtml = string.Format (_html,
                standardWidth, xValueStr, "Degrees\ncrankshaft", points, (timing != null ? (advanceOrVacuum ? timing.MaxRPM.ToString() : timing.StartVacuumRPM.ToString()) : "-"), limitStr, textHexColor, borderColor);

            // Each call replaces the whole page source, not only the rows.
            var htmlWebViewSource = new HtmlWebViewSource();
            htmlWebViewSource.Html = newHtml;
            Source = htmlWebViewSource;
            // 100 for the heading and header plus 23 per point, so 8 points give 284 and no timing
            // gives 110; every point is counted, including new points that GetPointsRows leaves
            // out.
            HeightRequest = 100 + (timing != null ? 23 * curve.Points.Count : 10); 

            InvalidateMeasure (); // This is also needed to show the curve on first load
        }

        /// <summary>
        /// Builds the table rows as one string. A null curve yields a single row of three dashes;
        /// otherwise each point gets a row of 1-based index, x value with no decimals and degrees
        /// with one decimal.
        /// </summary>
        private string GetPointsRows (IgnitionCurve curve, int widthNr, int widthXValue, int widthDegrees)
        {
            string htmlRows = "";

            if (curve == null)
            {
                htmlRows = htmlRows + string.Format("<tr>\n");
                htmlRows = htmlRows + string.Format("\t<td width=\"{0}\">-</td>\n", widthNr);
                htmlRows = htmlRows + string.Format("\t<td class=\"leftborder\" width=\"{0}\">-</td>\n", widthXValue);
                htmlRows = htmlRows + string.Format("\t<td class=\"leftborder\" width=\"{0}\">-</td>\n", widthDegrees);
                htmlRows = htmlRows + string.Format("</tr>\n");

                return htmlRows;
            }

            foreach (IgnitionCurvePoint point in curve.Points)
            {
                // Points marked new are left out, so the shown numbers can skip an index.
                if (!point.IsNew)
                {
                    htmlRows = htmlRows + string.Format("<tr>\n");
                    // Index is zero-based; Index 0 is shown as 1.
                    htmlRows = htmlRows + string.Format("\t<td width=\"{1}\">{0}</td>\n", point.Index + 1, widthNr);
                    // The "0" format rounds to a whole number, so 1499.6 is shown as 1500.
                    htmlRows = htmlRows + string.Format("\t<td class=\"leftborder\" width=\"{1}\">{0}</td>\n", point.XValue.ToString ("0"), widthXValue);
                    // The "#0.0" format always keeps one decimal, so 8 is shown as 8.0 and 12.5
                    // stays 12.5.
                    htmlRows = htmlRows + string.Format("\t<td class=\"leftborder\" width=\"{1}\">{0}</td>\n", point.Degrees.ToString ("#0.0"), widthDegrees);
                    htmlRows = htmlRows + string.Format("</tr>\n");
                }
            }

            return htmlRows;
        }
    }    
}
