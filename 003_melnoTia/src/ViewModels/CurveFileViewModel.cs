/*
 * Wraps one tune file for display and editing. The constructor calls LoadData, which stores the
 * file and copies its name into a notifying property. LoadData then passes the ignition-timing
 * description to LoadDescription, which writes it into File and copies its author, brand, model,
 * engine, comments and modified date into notifying properties. Copy builds a second instance from
 * a copy of File. IsDifferent compares two instances by their editable text fields only.
 */
using _123FormsControls.Services;
using _123Helpers;
using _melnoTia.Model;
using Xamarin.Forms;

namespace _melnoTia.ViewModels
{
    public class CurveFileViewModel : _123FormsControls.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Resolved from DependencyService on first read and shared by all instances; a null result
        /// is not kept, so the lookup repeats on the next read.
        /// </summary>
        private static IVersionService _versionService;
        public static IVersionService VersionService => _versionService ?? (_versionService = DependencyService.Get<IVersionService>());

        /// <summary>
        /// No defaults to 1 and is set before LoadData runs; a null file leaves every text property
        /// null.
        /// </summary>
        public CurveFileViewModel(TunePlusFile file, int no = 1)
        {
            No = no;
            LoadData(file);
        }

        int _no;
        public int No
        {
            get { return _no; }
            set { RaiseAndSetIfChanged(ref _no, value); }
        }

        private bool _showSeparator;
        public bool ShowSeparator
        {
            get { return _showSeparator; }
            set { RaiseAndSetIfChanged(ref _showSeparator, value); }
        }

        string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { RaiseAndSetIfChanged(ref _fileName, value); }
        }

        string _author;
        public string Author
        {
            get { return _author; }
            set { RaiseAndSetIfChanged(ref _author, value); }
        }

        string _brand;
        public string Brand
        {
            get { return _brand; }
            set { RaiseAndSetIfChanged(ref _brand, value); }
        }

        string _model;
        public string Model
        {
            get { return _model; }
            set { RaiseAndSetIfChanged(ref _model, value); }
        }

        string _engine;
        public string Engine
        {
            get { return _engine; }
            set { RaiseAndSetIfChanged(ref _engine, value); }
        }

        /// <summary>
        /// Built on each read from Brand, Model and Engine, joined by single spaces with no edge
        /// spaces. Example: Brand "Ford", Model null, Engine "V8" gives "Ford " after the model
        /// step, then "Ford" plus " V8", so "Ford V8"; with only Model "Golf" the result is "Golf".
        /// </summary>
        public string BrandModelEngine
        {
            get
            {
                var txt = Brand ?? string.Empty;
                if (!string.IsNullOrEmpty(txt))
                {
                    txt = $"{txt} ";
                }
                txt += Model;
                if (!string.IsNullOrEmpty(Engine))
                {
                    txt = $"{txt.TrimEnd()} {Engine}";
                }
                return txt.Trim();
            }
        }

        string _comments;
        public string Comments
        {
            get { return _comments; }
            set { RaiseAndSetIfChanged(ref _comments, value); }
        }
        
        string _dateModifiedTxt;
        public string DateModifiedTxt
        {
            get { return _dateModifiedTxt; }
            set { RaiseAndSetIfChanged(ref _dateModifiedTxt, value); }
        }

        /// <summary>
        /// The new instance gets a copy of File but not this instance's No or ShowSeparator, so No
        /// is 1 and ShowSeparator is false; a null File yields an instance with no data.
        /// </summary>
        public CurveFileViewModel Copy()
        {
            return new CurveFileViewModel(File?.Copy());
        }

        /// <summary>
        /// A null argument counts as different. Only Author, Brand, Model, Engine and Comments are
        /// compared, using ordinal string equality, so null and "" differ and FileName,
        /// DateModifiedTxt and File are ignored.
        /// </summary>
        public bool IsDifferent(CurveFileViewModel otherFileViewModel)
        {
            if (otherFileViewModel == null)
            {
                return true;
            }
            if (Author != otherFileViewModel.Author)
            {
                return true;
            }
            if (Brand != otherFileViewModel.Brand)
            {
                return true;
            }
            if (Model != otherFileViewModel.Model)
            {
                return true;
            }
            if (Engine != otherFileViewModel.Engine)
            {
                return true;
            }
            if (Comments != otherFileViewModel.Comments)
            {
                return true;
            }
            return false;
        }

        public void LoadData(TunePlusFile file)
        {
            File = file;
            // A null file is still stored, and the other properties keep their earlier values.
            if (file == null)
            {
                return;
            }
            FileName = file.FileName;

            LoadDescription(file.IgnitionTiming.Description);
        }

        /// <summary>
        /// File and description must not be null, since both are dereferenced without a check; the
        /// description is assigned into the file before the properties are refreshed from it.
        /// </summary>
        public void LoadDescription(TunePlusDescription description)
        {
            File.IgnitionTiming.Description = description;
            Author = description.Author;
            Brand = description.Brand;
            Model = description.Model;
            Engine = description.Engine;
            Comments = description.Comments;
            // Day, month and four-digit year, then 24-hour hours and minutes.
            DateModifiedTxt = description.DateModified.ToString("dd-MM-yyyy HH:mm");
        }

        TunePlusFile _file;
        public TunePlusFile File
        {
            get { return _file; }
            set { RaiseAndSetIfChanged(ref _file, value); }
        }
    }
}
