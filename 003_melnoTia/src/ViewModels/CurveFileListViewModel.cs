/*
 * Backs a page that lists curve files. It loads them from the file service into Files, keeps track
 * of the chosen entry, and exposes commands to open, create, copy, delete and share files. Create
 * and copy send a new entry to SaveCurveFileViewModel. That entry joins the list only when the
 * save callback reports success, after which the list is re-sorted and renumbered. The enabled
 * state of the open, copy, delete and share commands depends on SelectedFile, so selection should
 * go through SelectFile, which refreshes every command's CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _123FormsControls;
using _123FormsControls.Services;
using _123Helpers;
using _melnoTia.Model;
using System.Collections.ObjectModel;
using _melnoTia.Service;
using Xamarin.Forms;

namespace _melnoTia.ViewModels
{
    public class CurveFileListViewModel : BaseAppViewModel
    {
        /// <summary>
        /// Logger tagged with this view model's type.
        /// </summary>
        private readonly SystemLog _log = new SystemLog(typeof(CurveFileListViewModel));

        private Command _cancelCommand;
        private Command _openCurveFileCommand;
        private Command _createCurveFileCommand;
        private Command _copyCurveFileCommand;
        private Command _deleteCurveFileCommand;
        private Command _shareCurveFileCommand;

        public CurveFileListViewModel(AppViewModel app, CurveOverviewViewModel curveOverviewVm, ITuneFileService fileService) : base(app)
        {
            
            CurveOverviewViewModel = curveOverviewVm;
            FileService = fileService;
            RefreshFiles();
        }

        public ObservableCollection<CurveFileViewModel> Files { get; set; } = new ObservableCollection<CurveFileViewModel>();

        public string Title { get; private set; }
        public CurveOverviewViewModel CurveOverviewViewModel { get; private set; }
        public CurveFileViewModel SelectedFile { get; set; }

        public ITuneFileService FileService { get; set; }
        
        public void RefreshFiles()
        {
            // The list is rebuilt on the main thread, where the bound list view reads it. The work
            // is posted there, so Files may still be empty just after this returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first means a repeated refresh never duplicates entries.
                Files.Clear();
                var files = FileService.GetFiles();
                var no = 1;
                for (var i= 0;i < files.Count; i++)
                {
                    var file = files[i];
                    // The running counter and i + 1 hold the same 1-based value, so the entry, its
                    // file and vm.No all get the same number: the third file gets 3.
                    var vm = new CurveFileViewModel(file, no++);
                    file.No = i + 1;
                    vm.No = file.No;
                    // Every row except the last shows a separator. With 3 files that is true,
                    // true, false, and a single file gets none.
                    vm.ShowSeparator = files.Count > 1 && i < files.Count - 1;
                    Files.Add(vm);
                }
            } );
        }
        
        /// <summary>
        /// Sorts by FileName with the default string comparer, then renumbers from 1 and resets the
        /// separators. For "b.123" and "a.123", a becomes 1 and b becomes 2. The same view model
        /// instances are re-added, so each entry's No stays equal to its File.No.
        /// </summary>
        private void SortNumberFiles()
        {            
            var files = Files.OrderBy(x => x.FileName).ToList();
            Files.Clear();
            for (var i= 0; i < files.Count;i++)
            {
                var vm = files[i];
                vm.No = i + 1;
                vm.File.No = vm.No;
                vm.ShowSeparator = files.Count > 1 && i < files.Count - 1;
                Files.Add(vm);
            }
        }

        private bool CanCancel()
        {
            return true;
        }

        private void Cancel()
        {
            Stop();
            // Stop runs before leaving the page.
            AppViewModel.NavigateBack();
        }

        private void RaiseExecuteChanged()
        {
            CancelCommand.ChangeCanExecute();
            CreateCurveFileCommand.ChangeCanExecute();
            OpenCurveFileCommand.ChangeCanExecute();
            CopyCurveFileCommand.ChangeCanExecute();
            ShareCurveFileCommand.ChangeCanExecute();
            DeleteCurveFileCommand.ChangeCanExecute();
        }

        public Command CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(Cancel, CanCancel));


        /// <summary>
        /// Setting SelectedFile directly does not refresh the commands. This method does both, so
        /// buttons that need a selection become enabled.
        /// </summary>
        public void SelectFile(CurveFileViewModel curveFileVm)
        {
            SelectedFile = curveFileVm;
            RaiseExecuteChanged();
        }
        
        public bool CanOpenCurveFile()
        {
            return SelectedFile != null;
        }
        
        private void OpenCurveFile()
        {
            // Repeats the CanExecute check because the method can also run when the command is not
            // invoked through a bound control.
            if (!CanOpenCurveFile())
            {
                return;
            }

            var timing = SelectedFile.File.IgnitionTiming;
            // An invalid timing shows an alert with the validator's message and leaves the page
            // open, so the curve overview never receives a file that fails Validate.
            if (!timing.Validate())
            {
                AppViewModel.DisplayAlertAsync("Invalid curve", "Curve file is invalid: " + timing.ErrorMessage);
                return;
            }
            CurveOverviewViewModel.ShowFile(SelectedFile);            
            App.Navigation.PopAsync();
        }

        public Command OpenCurveFileCommand => _openCurveFileCommand ?? (_openCurveFileCommand = new Command(OpenCurveFile, CanOpenCurveFile));
        
        public bool CanCreateCurveFile()
        {
            return true;
        }

        private void CreateCurveFile()
        {
            if (!CanCreateCurveFile())
            {
                return;
            }

            var timing = CurveOverviewViewModel.CreateDefaultIgnitionTiming();
            // A null file tells SaveCurveFileViewModel to create a new TunePlusFile for this
            // entry. The number is provisional until SortNumberFiles reassigns it.
            var curveVm = new CurveFileViewModel(null, Files.Count + 1);

            var vm = new SaveCurveFileViewModel(AppViewModel, curveVm, timing, false, (ok) =>
            {
                // ok is false when the user declines to overwrite an existing file. In that case
                // the entry is not added and the list page stays open.
                if (ok)
                {
                    Files.Add(curveVm);
                    SortNumberFiles();
                    SelectedFile = curveVm;
                    CurveOverviewViewModel.ShowFile(SelectedFile);
                    // This pop runs after the save page has already navigated back, so it leaves
                    // the list and returns to the curve overview showing the new file.
                    App.Navigation.PopAsync();
                }
            });
            AppViewModel.ShowSaveCurveFile(vm);
        }

        public Command CreateCurveFileCommand => _createCurveFileCommand ?? (_createCurveFileCommand = new Command(CreateCurveFile, CanCreateCurveFile));

        public bool CanCopyCurveFile()
        {
            return SelectedFile != null;
        }
        
        private void CopyCurveFile()
        {
            if (!CanCopyCurveFile())
            {
                return;
            }

            var curveVm = SelectedFile.Copy();
            // "curve.123" becomes "curve(copy).123". A name without ".123" is left unchanged, and
            // every occurrence of ".123" is replaced.
            curveVm.FileName = SelectedFile.FileName.Replace(".123", "(copy).123");
            // The copied file gets the same name so the save page, which reads File.FileName,
            // starts from the copy's name.
            curveVm.File.FileName = curveVm.FileName;
            
            var vm = new SaveCurveFileViewModel(AppViewModel, curveVm, curveVm.File.IgnitionTiming, false, (ok) =>
            {
                if (ok)
                {
                    // Unlike create, a successful copy keeps the list page open and does not
                    // change the selection.
                    Files.Add(curveVm);
                    SortNumberFiles();
                }
            });
            AppViewModel.ShowSaveCurveFile(vm);
        }

        public Command CopyCurveFileCommand => _copyCurveFileCommand ?? (_copyCurveFileCommand = new Command(CopyCurveFile, CanCopyCurveFile));

        public bool CanDeleteCurveFile()
        {
            return SelectedFile != null;
        }

        private async void DeleteCurveFile()
        {
            // The user confirms with the "Delete" button. Any other answer leaves both the file
            // and the list untouched.
            var alert = await AppViewModel.DisplayConfirmationAsync("Delete curve file", "Delete file '" + SelectedFile.FileName + "'?", new[] { "Cancel", "Delete" });
            if (alert.Ok)
            {
                // The service is resolved from DependencyService here rather than taken from
                // FileService.
                var service = DependencyService.Get<ITuneFileService>();
                service.DeleteFile(SelectedFile.File);
                Files.Remove(SelectedFile);
                // The overview is told about the deletion before SelectedFile is cleared, so it
                // still receives the deleted entry.
                CurveOverviewViewModel.FileDeleted(SelectedFile);
                SortNumberFiles();
                // Clearing the selection and then raising CanExecute disables open, copy, delete
                // and share until another file is chosen.
                SelectedFile = null;
                RaiseExecuteChanged();                
            }
        }

        public Command DeleteCurveFileCommand => _deleteCurveFileCommand ?? (_deleteCurveFileCommand = new Command(DeleteCurveFile, CanDeleteCurveFile));

        private bool CanShareCurveFile()
        {
            return SelectedFile != null;
        }

        private void ShareCurveFile()
        {
            var shareService = DependencyService.Get<IShareFileService>();
            // The share sheet is opened on the main thread. It gets the file's full path together
            // with the fixed provider string as its last argument.
            Device.BeginInvokeOnMainThread( () => shareService.Show("Share " + SelectedFile.FileName, "Share the timing curve",
                SelectedFile.File.FullPath, "com.calladex.xmelnotia.fileprovider"));
        }
        
        public Command ShareCurveFileCommand => _shareCurveFileCommand ?? (_shareCurveFileCommand = new Command(ShareCurveFile, CanShareCurveFile));
    }   
}
