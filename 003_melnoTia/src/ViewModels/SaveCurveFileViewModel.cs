/*
 * Backs a form that names and describes a curve file before it is saved. The constructor makes
 * sure the timing has a description, creates a new TunePlusFile when the list entry has none,
 * copies the description into bindable properties, and shows the file name without ".123". Save
 * writes those properties back, adds ".123", and stores the file through the file service unless
 * the form is only editing information. If the file exists it first asks whether to overwrite. It
 * then updates settings and the list entry, navigates back, and reports to the optional callback
 * whether the file was written.
 */
using System;
using _123Helpers;
using _melnoTia.Model;
using _melnoTia.Service;
using Xamarin.Forms;

namespace _melnoTia.ViewModels
{
    public class SaveCurveFileViewModel : BaseAppViewModel
    {
        private readonly SystemLog _log = new SystemLog(typeof(EditCurveViewModel));
        /// <summary>
        /// Called at the end of Save with the overwrite decision. It stays true when the form is
        /// only editing information.
        /// </summary>
        private Action<bool> _doneSaving;

        private string _fileName;
        private string _author;
        private string _brand;
        private string _model;
        private string _engine;
        private string _comments;
        private string _dateModifiedTxt;
        private Command _cancelCommand;
        private Command _saveCommand;

        public SaveCurveFileViewModel(AppViewModel app, CurveFileViewModel curveFileViewModel, IgnitionTiming timing, bool isEditInformation, Action<bool> doneSaving = null) : base(app)
        {
            _doneSaving = doneSaving;
            
            IsEditInformation = isEditInformation;
            CurveFileViewModel = curveFileViewModel;
            Timing = timing;

            // A timing without a description gets a new one whose author is the last author used.
            // It is assigned back so StoreData later writes into the object the timing holds.
            var description = Timing.Description ?? new TunePlusDescription() { Author = app.Settings.LastAuthor };
            Timing.Description = description;

            // A null File marks an unsaved entry: the file starts with an empty name, this timing
            // and the current time.
            if (curveFileViewModel.File == null)
            {
                IsNew = true;
                curveFileViewModel.File = new TunePlusFile()
                {
                    FileName = "", IgnitionTiming = timing, LastModified = DateTime.Now
                };
                // For new files the last author replaces any author an existing description
                // carried.
                timing.Description.Author = app.Settings.LastAuthor;

            }
            else
            {
                IsNew = false;
            }

            LoadData(description);
            File = curveFileViewModel.File;
            // "curve.123" is shown as "curve". A new file's empty name stays empty, which keeps
            // Save disabled until a name is typed.
            FileName = File.FileName.Replace(".123", "");
        }
        
        public bool IsEditInformation { get; private set; }

        public TunePlusFile File { get; set; }
        public CurveFileViewModel CurveFileViewModel { get; set; }
        public IgnitionTiming Timing { get; private set; }

        public string Title { get; private set; }
        public bool IsNew { get; private set; }

        public string FileName
        {
            get => _fileName;
            set
            {
                RaiseAndSetIfChanged(ref _fileName, value);
                // CanSave depends on FileName, so each edit re-evaluates whether Save is enabled.
                SaveCommand.ChangeCanExecute();
            }
        }

        public string Author
        {
            get => _author;
            set => RaiseAndSetIfChanged(ref _author, value);
        }
        public string Brand
        {
            get => _brand;
            set => RaiseAndSetIfChanged(ref _brand, value);
        }
        public string Model
        {
            get => _model;
            set => RaiseAndSetIfChanged(ref _model, value);
        }
        public string Engine
        {
            get => _engine;
            set => RaiseAndSetIfChanged(ref _engine, value);
        }

        public string Comments
        {
            get => _comments;
            set => RaiseAndSetIfChanged(ref _comments, value);
        }

        public string DateModifiedTxt
        {
            get => _dateModifiedTxt;
            set => RaiseAndSetIfChanged(ref _dateModifiedTxt, value);
        }

        private void LoadData(TunePlusDescription description)
        {
            Author = description.Author;
            Brand = description.Brand;
            Model = description.Model;
            Engine = description.Engine;
            Comments = description.Comments;
            // Only the date part is shown. StoreData ignores this text and stamps the current time
            // on save.
            DateModifiedTxt = description.DateModified.ToShortDateString();
        }

        private void StoreData(TunePlusDescription description)
        {
            description.Author = Author;
            description.Brand = Brand;
            description.Model = Model;
            description.Engine = Engine;
            description.Comments = Comments;
            description.DateModified = DateTime.Now;
        }

        private bool CanCancel()
        {
            return true;
        }

        private void Cancel()
        {
            Stop();
            AppViewModel.NavigateBack();
        }

        private bool CanSave()
        {
            // Null or empty names disable Save. Whitespace-only names are allowed.
            if (string.IsNullOrEmpty(FileName))
            {
                return false;
            }

            return true;
        }

        private async void Save()
        {
            // The name is set before the Exists check, so the check and the overwrite prompt use
            // the new name.
            File.FileName = FileName + ".123";
            StoreData(Timing.Description);
            File.IgnitionTiming = Timing;

            var overWrite = true;
            // In edit-information mode nothing is written to storage here. Only the in-memory file
            // and description change.
            if (!IsEditInformation)
            {
                var fileService = DependencyService.Get<ITuneFileService>();

                if (fileService.Exists(File))
                {
                    var msg = await AppViewModel.DisplayConfirmationAsync("Overwrite file?", "Overwrite the file '" + File.FileName + "'?", new[] {"Cancel", "Overwrite"});
                    overWrite = msg.Ok;
                }
                if (overWrite)
                {
                    fileService.SaveFile(File);
                    
                }
            }
            // These steps run whether or not the file was written, so the author setting and the
            // list entry reflect the form even after a declined overwrite.
            AppViewModel.Settings.LastAuthor = File.IgnitionTiming.Description.Author;
            CurveFileViewModel.LoadData(File);
            HideKeyboard();
            Stop();
            AppViewModel.NavigateBack();

            if (!IsEditInformation && overWrite)
            {
                // The toast is shown only when the file was written, not when the overwrite was
                // declined.
                NotificationService.ShowToast("Save curve to " + File.FileName);
            }

            // The callback runs after this page has navigated back, so a caller that navigates
            // again starts from the previous page.
            if (_doneSaving != null)
            {
                _doneSaving(overWrite);
            }
        }

        private void RaiseExecuteChanged()
        {
            SaveCommand.ChangeCanExecute();
            CancelCommand.ChangeCanExecute();
        }

        public Command CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(Cancel, CanCancel));
        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(Save, CanSave));
    }
}
