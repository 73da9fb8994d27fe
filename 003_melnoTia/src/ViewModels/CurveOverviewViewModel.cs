/*
 * Drives a screen that shows an ignition timing as an advance plot and a vacuum plot, and lets the
 * user read it from the connected unit, edit it, write it back, and load or save it as a file.
 * Three pieces of state tie it together: Tune.IgnitionCurve1 holds the unit's curve, DisplayCurve
 * holds the working copy on screen, and CurveFileViewModel holds the matched file.
 * ShowIgnitionTiming rebuilds both plots and a fresh DisplayCurve copy, optionally after matching
 * the unit curve with the last used file. Each command's CanExecute compares these three curves
 * and the IsReadingWriting busy flag, so RaiseExecuteChanged runs after every change to them.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using _123Helpers;
using _melnoTia.Service;
using OxyPlot;
using Xamarin.Forms;
using _melnoTia.Model;

namespace _melnoTia.ViewModels
{
	/// <summary>
	/// Pending changes are never stored in place. They are found by comparing DisplayCurve against
	/// the unit curve, to enable a store, and against the file's timing, to enable a save.
	/// </summary>
	public class CurveOverviewViewModel : BaseAppViewModel
	{
		private readonly SystemLog _log = new SystemLog(typeof(CurveOverviewViewModel));

		/// <summary>
		/// Remembers the last file name used for each unit serial number, so a later visit can
		/// reselect that file.
		/// </summary>
		private TuneSettings _tuneSettings;
		private ITuneFileService _fileService;

		private EditCurveViewModel _editCurveViewModel;
		private SaveCurveFileViewModel _editCurveFileViewModel;
		private CurveFileListViewModel _curveFileListViewModel;
		private CurveFileViewModel _curveFileViewModel;


		private bool _editable;
		/// <summary>
		/// Working copy shown and edited on screen, separate from both the unit curve and the file
		/// timing.
		/// </summary>
		private IgnitionTiming _displayCurve;

		private PlotModel _advanceCurvePlot;
		private PlotModel _vacuumCurvePlot;

		private Command _editAdvanceCurve;
		private Command _editVacuumCurve;

		/// <summary>
		/// Busy flag checked by the read, store, open and info commands, and also by save before it
		/// can run.
		/// </summary>
		private bool _isReadingWriting;
		private Command _readCurve;
		private Command _writeCurve;

		private Command _openFileCurve;
		private Command _editCurveInformation;
		private Command _saveFileCurve;


		/// <summary>
		/// The plots start with no curve so the view has models before any data exists.
		/// CurveFileViewModel starts as a placeholder with no file, because later code reads
		/// CurveFileViewModel.File without checking the view model itself for null.
		/// </summary>
		public CurveOverviewViewModel(AppViewModel appViewModel, TuneSettings settings, ITuneFileService fileService) : base(appViewModel)
		{
			_tuneSettings = settings;
			_fileService = fileService;

			Tune.PropertyChanged += OnTunePropertyChanged;

			// initialize empty data
			AdvanceCurvePlot = OxyPlotHelper.CreatePlotModel(IgnitionCurveType.Advance, null);
			VacuumCurvePlot = OxyPlotHelper.CreatePlotModel(IgnitionCurveType.Vacuum, null);
			CurveFileViewModel = new CurveFileViewModel(null, 1);

			if (AppViewModel.IsEmulator)
			{
				Tune.IgnitionCurve1 = CreateDefaultIgnitionTiming();
			}
		}

		/// <summary>
		/// Sample timing: advance stays 0 at 500 and 1000, reaches 24 at 2500 and holds 29 from
		/// 4000 to 8000. Vacuum holds 10 up to 65 and is 0 from 87 on.
		/// </summary>
		public IgnitionTiming CreateDefaultIgnitionTiming()
		{
			var ic1 = new IgnitionCurve(IgnitionCurveType.Advance, 1);
			ic1.InsertPoint(500, 0.0, false);
			ic1.InsertPoint(1000, 0.0, false);
			ic1.InsertPoint(1500, 10.0, false);
			ic1.InsertPoint(2500, 24.0, false);
			ic1.InsertPoint(4000, 29.0, false);
			ic1.InsertPoint(8000, 29.0, false);

			var iv1 = new IgnitionCurve(IgnitionCurveType.Vacuum, 1);
			iv1.InsertPoint(0, 10.0, false);
			iv1.InsertPoint(65, 10.0, false);
			iv1.InsertPoint(87, 0.0, false);
			iv1.InsertPoint(100, 0.0, false);
			iv1.InsertPoint(200, 0.0, false);

			return new IgnitionTiming(1, ic1, iv1) { StartVacuumRPM = 1500, MaxRPM = 6000, Description = new TunePlusDescription() };
		}

		/// <summary>
		/// Cancels any command still running on the unit, then refreshes. Matching is not forced
		/// here, so an existing file selection is kept.
		/// </summary>
		public override void Start()
		{
			base.Start();
			Tune.Service.CancelCommand();

			HideKeyboard();
			RefreshState();

			MatchCurveWithFile(false);
			RaiseExecuteChanged();

			// A connected unit that is not authorized and has no curve yet is left to the app to
			// decide whether settings should be read.
			if (Tune.Connected && !Tune.Authorized && Tune.IgnitionCurve1 == null)
			{
				AppViewModel.CheckReadSettings();
			}
		}

		public override void Stop()
		{
			base.Stop();
			RefreshState();
		}

		/// <summary>
		/// A new unit curve is drawn only when authorized, forcing a file match. When authorization
		/// changes, the curve is shown only if nothing is displayed yet, so a working curve already
		/// on screen is not replaced.
		/// </summary>
		private void OnTunePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(Tune.IgnitionCurve1):
					if (Tune.Authorized)
					{
						ShowIgnitionTiming(Tune.IgnitionCurve1, true);
					}
					RaiseExecuteChanged();
					break;
				case nameof(Tune.State):
				case nameof(Tune.Connected):
					RefreshState();
					break;
				case nameof(Tune.Authorized):
					RefreshState();
					if (DisplayCurve == null)
					{
						ShowIgnitionTiming(Tune.IgnitionCurve1, true);
					}
					break;
			}
		}

		/// <summary>
		/// Does nothing when no edit screen is open. Otherwise it cancels that edit, drops the
		/// reference and goes back.
		/// </summary>
		public void CancelEditCurve()
		{
			if (EditCurveViewModel != null)
			{
				EditCurveViewModel.CancelCommand.Execute(null);
				EditCurveViewModel = null;
				AppViewModel.NavigateBack();
			}
		}

		public EditCurveViewModel EditCurveViewModel
		{
			get { return _editCurveViewModel; }
			set { RaiseAndSetIfChanged(ref _editCurveViewModel, value, () => EditCurveViewModel); }
		}

		public SaveCurveFileViewModel EditCurveFileViewModel
		{
			get { return _editCurveFileViewModel; }
			set { RaiseAndSetIfChanged(ref _editCurveFileViewModel, value, () => EditCurveFileViewModel); }
		}

		public CurveFileListViewModel CurveFileListViewModel
		{
			get { return _curveFileListViewModel; }
			set { RaiseAndSetIfChanged(ref _curveFileListViewModel, value, () => CurveFileListViewModel); }
		}

		public CurveFileViewModel CurveFileViewModel
		{
			get { return _curveFileViewModel; }
			set { RaiseAndSetIfChanged(ref _curveFileViewModel, value, () => CurveFileViewModel); }
		}
		
		
		public bool Editable
		{
			get { return _editable; }
			set { RaiseAndSetIfChanged(ref _editable, value, () => Editable); }
		}

		public IgnitionTiming DisplayCurve
		{
			get { return _displayCurve; }
			set { RaiseAndSetIfChanged(ref _displayCurve, value, () => DisplayCurve); }
		}

		public PlotModel AdvanceCurvePlot
		{
			get { return _advanceCurvePlot; }
			set { RaiseAndSetIfChanged(ref _advanceCurvePlot, value, () => AdvanceCurvePlot); }
		}

		public PlotModel VacuumCurvePlot
		{
			get { return _vacuumCurvePlot; }
			set { RaiseAndSetIfChanged(ref _vacuumCurvePlot, value, () => VacuumCurvePlot); }
		}



		/// <summary>
		/// Acts only while started. It re-raises DisplayCurve so bindings re-read it even when the
		/// reference itself has not changed.
		/// </summary>
		public void RefreshState()
		{
			if (IsStarted)
			{
				RaiseExecuteChanged();
				RaisePropertyChanged(nameof(DisplayCurve));
			}
		}


		/// <summary>
		/// Reads the whole file as UTF-8 text and converts it from XML as timing number 1.
		/// Conversion returning null makes this return false. On success it builds a TunePlusFile
		/// from the path, name and last write time, stores it through the file service and shows
		/// it.
		/// </summary>
		public bool OpenFile(FileInfo file)
		{
			var body = string.Empty;
			using (var sr = new StreamReader(file.FullName, System.Text.Encoding.UTF8))
			{
				body = sr.ReadToEnd();
				_log.Debug("OpenFile: " + file.Name);

				var converter = new TunePlusFileImportExport();
				var timing = converter.FromXml(body, 1);
				if (timing != null)
				{
					AppViewModel.ShowCurveOverview();

					var tuneFile = new TunePlusFile();
					tuneFile.FullPath = file.FullName;
					tuneFile.FileName = Path.GetFileName(tuneFile.FullPath);
					tuneFile.LastModified = File.GetLastWriteTime(file.FullName);
					tuneFile.IgnitionTiming = timing;

					_fileService.SaveFile(tuneFile);
					CurveFileViewModel = new CurveFileViewModel(tuneFile, 1);

					ShowFile(CurveFileViewModel);
					return true;
				}
			}

			// error importing
			return false;
		}


		/// <summary>
		/// Shows a copy of the file's timing, so edits to DisplayCurve leave the file's timing
		/// untouched until it is saved. Matching is off so the chosen file is not swapped for the
		/// last used one.
		/// </summary>
		public void ShowFile(CurveFileViewModel curveFileVm)
		{
			CurveFileViewModel = curveFileVm;
			
			EditCurveFileViewModel = new SaveCurveFileViewModel(AppViewModel, CurveFileViewModel, curveFileVm.File.IgnitionTiming, false, null);
			ShowIgnitionTiming(curveFileVm.File.IgnitionTiming.Copy(), false);
		}


		/// <summary>
		/// Matching runs first so CurveFileViewModel is current before its description is used
		/// below. The plots use the passed timing, but DisplayCurve gets a copy, so edits never
		/// change the caller's object. A null timing gives empty plots and a null DisplayCurve.
		/// </summary>
		public void ShowIgnitionTiming(IgnitionTiming timing, bool pMatchFile)
		{
			if (pMatchFile)
			{
				MatchCurveWithFile(true);
			}

			AdvanceCurvePlot = OxyPlotHelper.CreatePlotModel(IgnitionCurveType.Advance, timing?.AdvanceCurve);
			VacuumCurvePlot = OxyPlotHelper.CreatePlotModel(IgnitionCurveType.Vacuum, timing?.VacuumCurve);
			DisplayCurve = timing?.Copy();

			// A curve read from the unit may carry no description. In that case it takes a copy of
			// the description of the matched file so the file details stay visible.
			if (DisplayCurve != null && DisplayCurve.Description == null && CurveFileViewModel.File != null && CurveFileViewModel.File.IgnitionTiming.Description != null)
			{
				DisplayCurve.Description = CurveFileViewModel.File.IgnitionTiming.Description.Copy();
			}

			// Command states depend on DisplayCurve, which has just changed.
			RaiseExecuteChanged();
		}

		/// <summary>
		/// Match current curve with file
		/// </summary>
		private void MatchCurveWithFile(bool pForce)
		{
			// Without force an existing selection wins. A found file is selected only when its
			// timing equals the unit curve. Otherwise the stored name is cleared and no file is
			// selected. An empty stored name leaves the selection as it is.
			if (Tune.IgnitionCurve1 == null) return;
			if (!pForce && CurveFileViewModel != null) return;

			// find last used file
			var filename = _tuneSettings.GetLastFile(Tune.SerialNumber);
			if (!string.IsNullOrEmpty(filename))
			{
				var file = _fileService.GetFile(filename);
				if (file != null && !file.IgnitionTiming.IsDifferent(Tune.IgnitionCurve1))
				{
					CurveFileViewModel = new CurveFileViewModel(file, 1);
				}
				else
				{
					// no match or file not found...
					_tuneSettings.SetLastFile(Tune.SerialNumber, string.Empty);
					CurveFileViewModel = new CurveFileViewModel(null, 1);
				}
			}
		}


		#region Edit curve commands

		public Command EditAdvanceCurveCommand
		{
			get { return _editAdvanceCurve ?? (_editAdvanceCurve = new Command(EditAdvanceCurve, CanEditAdvanceCurve)); }
		}

		/// <summary>
		/// Needs a shown curve and either a connected unit or a file view model to take the backup
		/// from.
		/// </summary>
		public bool CanEditAdvanceCurve()
		{
			return (Tune.Connected || CurveFileViewModel != null) && DisplayCurve != null;
		}

		void EditAdvanceCurve()
		{
			if (!CanEditAdvanceCurve()) return;

			// backup curve
			var backup = Tune.Connected ? Tune.IgnitionCurve1 : CurveFileViewModel.File?.IgnitionTiming;
			EditCurveViewModel = new EditCurveViewModel(AppViewModel, this, backup, DisplayCurve, IgnitionCurveType.Advance);
			AppViewModel.ShowEditCurve(EditCurveViewModel);
		}


		public Command EditVacuumCurveCommand
		{
			get { return _editVacuumCurve ?? (_editVacuumCurve = new Command(EditVacuumCurve, CanEditVacuumCurve)); }
		}

		public bool CanEditVacuumCurve()
		{
			return (Tune.Connected || CurveFileViewModel != null) && DisplayCurve != null;
		}

		void EditVacuumCurve()
		{
			if (!CanEditVacuumCurve()) return;

			// backup curve
			var backup = Tune.Connected ? Tune.IgnitionCurve1 : CurveFileViewModel.File?.IgnitionTiming;
			EditCurveViewModel = new EditCurveViewModel(AppViewModel, this, backup, DisplayCurve, IgnitionCurveType.Vacuum);
			AppViewModel.ShowEditCurve(EditCurveViewModel);
		}

		public void DoneSavingCurveFile(IgnitionTiming timing)
		{
			// NOP
		}

		/// <summary>
		/// A null timing leaves the screen unchanged. Otherwise the result is shown with a forced
		/// file match.
		/// </summary>
		public void DoneEditingCurve(IgnitionTiming timing)
		{
			if (timing != null)
			{
				ShowIgnitionTiming(timing, true);
				RaiseExecuteChanged();
			}
		}
		#endregion

		#region Read Write
		/// <summary>
		/// Every CanExecute checks this flag, so commands are refreshed on every set.
		/// </summary>
		public bool IsReadingWriting
		{
			get { return _isReadingWriting; }
			set
			{
				RaiseAndSetIfChanged(ref _isReadingWriting, value, () => IsReadingWriting);
				RaiseExecuteChanged();
			}
		}

		public Command ReadCurveCommand
		{
			get { return _readCurve ?? (_readCurve = new Command(ReadCurve, CanReadCurve)); }
		}

		private bool CanReadCurve()
		{
			if (!Tune.Connected || !Tune.Authorized) return false;
			if (Tune.State != TunePlusStateEnum.Idle) return false;
			if (IsReadingWriting) return false;
			return true;
		}

		/// <summary>
		/// CanStoreCurve being true means DisplayCurve holds valid changes not yet on the unit,
		/// which a read would replace, so the user must confirm first. The overlay's cancel action
		/// clears the busy flag and cancels the unit command.
		/// </summary>
		private async void ReadCurve()
		{
			if (!CanReadCurve()) return;
			if (CanStoreCurve())
			{
				IConfirmationResult confirm = await AppViewModel.DisplayConfirmationAsync("Unwritten changes", "You have unwritten changes, discard them?", new[] { "Cancel", "Discard" });
				if (!confirm.Ok) { return; }
			}

			NotificationService.ShowOverlay("Reading curves", true, () =>
			{ IsReadingWriting = false; Tune.Service.CancelCommand(); NotificationService.HideOverlay(true); });
			IsReadingWriting = true;
			RaiseExecuteChanged();

			// Item1 reports success and Item2 carries the exception on failure. State is set back
			// to Idle whatever the outcome.
			var result = await Tune.Service.ReadIgnitionTiming();

			Tune.State = TunePlusStateEnum.Idle;
			IsReadingWriting = false;
			RaiseExecuteChanged();
			NotificationService.HideOverlay(true);

			if (!result.Item1)
			{
				await AppViewModel.DisplayAlertAsync("Error reading curves", "Error reading curves: " + result.Item2.Message, null);
				return;
			}

			// A successful read is shown with a forced match, so the last used file is reselected
			// if it equals the new curve.
			if (result.Item1 && Tune.IgnitionCurve1 != null)
			{
				NotificationService.ShowToast("Curves read");
				ShowIgnitionTiming(Tune.IgnitionCurve1, true);
			}
		}


		public Command StoreCurveCommand
		{
			get { return _writeCurve ?? (_writeCurve = new Command(StoreCurve, CanStoreCurve)); }
		}

		/// <summary>
		/// Example: if an edit restores the exact unit values, IsDifferent is false and storing
		/// stays disabled.
		/// </summary>
		private bool CanStoreCurve()
		{
			if (!Tune.Connected) return false;
			if (Tune.State != TunePlusStateEnum.Idle) return false;
			if (IsReadingWriting) return false;
			if (Tune.IgnitionCurve1 == null || DisplayCurve == null) return false;
			if (!Tune.IgnitionCurve1.IsDifferent(DisplayCurve)) return false;
			if (!DisplayCurve.Validate()) return false;
			return true;
		}

		/// <summary>
		/// Passes both the current unit curve and the new one. The overlay's cancel action only
		/// cancels the unit command; the busy flag is cleared in the callback.
		/// </summary>
		private async void StoreCurve()
		{
			if (!CanStoreCurve()) return;

			NotificationService.ShowOverlay("Storing ignition timing", true, () =>
			{ Tune.Service.CancelCommand(); NotificationService.HideOverlay(true); });

			IsReadingWriting = true;
			RaiseExecuteChanged();

			// The callback runs once the store finishes or fails. The busy flag and command
			// refresh at the end run on both paths; the "stored" toast only after a store.
			Tune.Service.StoreIgnitionTiming(Tune.IgnitionCurve1, DisplayCurve, async exception =>
			{
					NotificationService.HideOverlay(true);

					if (exception != null)
					{
						// error storing
						await AppViewModel.DisplayAlertAsync("Error writing curves", "Message: '" + exception.Message + "'", null);
					}
					else
					{
						// save the name of the last file used (if it is)
						if (CurveFileViewModel.File != null)
						{
							// Records the matched file for this serial number, even when the
							// stored curve differs from it.
							_tuneSettings.SetLastFile(Tune.SerialNumber, CurveFileViewModel.File.FileName);
						}

						// Offers to write the stored curve into the matched file. Declining forces
						// a match while Tune.IgnitionCurve1 still holds the previous unit curve,
						// so the file is compared against that.
						if (CurveFileViewModel.File != null && DisplayCurve.IsDifferent(CurveFileViewModel.File.IgnitionTiming))
						{
							IConfirmationResult confirm = await AppViewModel.DisplayConfirmationAsync("Save curve file?", "You have stored the curve to your car, also save the changes to file?", new[] { "Cancel", "Save" });
							if (confirm.Ok)
							{
								CurveFileViewModel.File.IgnitionTiming = DisplayCurve.Copy();
								_fileService.SaveFile(CurveFileViewModel.File);
							}
							else
							{
								// reload file
								MatchCurveWithFile(true);
							}
						}

						// The unit curve now refers to DisplayCurve. ShowIgnitionTiming then makes
						// a new copy for DisplayCurve, so further edits do not change
						// Tune.IgnitionCurve1.
						Tune.IgnitionCurve1 = DisplayCurve;
						ShowIgnitionTiming(DisplayCurve, false);
					}

					IsReadingWriting = false;
					RaiseExecuteChanged();
					if (exception == null)
					{
						NotificationService.ShowToast("Ignition timing stored");
					}
				});
		}
		#endregion


		#region Save/Load

		public Command OpenFileCurveCommand
		{
			get { return _openFileCurve ?? (_openFileCurve = new Command(OpenFileCurve, CanOpenFileCurve)); }
		}

		/// <summary>
		/// Only the busy flag blocks opening a file.
		/// </summary>
		public bool CanOpenFileCurve()
		{
			if (IsReadingWriting) return false;
			return true;
		}

		private async void OpenFileCurve()
		{
			if (!CanOpenFileCurve()) return;
			CurveFileListViewModel = new CurveFileListViewModel(AppViewModel, this, AppViewModel.FileService);
			AppViewModel.ShowOpenCurveFile(CurveFileListViewModel);
		}


		public Command EditCurveInformationCommand
		{
			get { return _editCurveInformation ?? (_editCurveInformation = new Command(EditCurveInformation, CanEditCurveInformation)); }
		}

		public bool CanEditCurveInformation()
		{
			if (DisplayCurve == null) return false;
			if (!DisplayCurve.Validate()) return false;
			if (IsReadingWriting) return false;
			return true;
		}

		/// <summary>
		/// The dialog works on a copy of the file view model. Its callback applies the result to
		/// the live one.
		/// </summary>
		private async void EditCurveInformation()
		{
			if (!CanEditCurveInformation()) return;
			EditCurveFileViewModel = new SaveCurveFileViewModel(AppViewModel, CurveFileViewModel.Copy(), DisplayCurve, true, ok =>
			{
				// publish the settings we created
				CurveFileViewModel.FileName = EditCurveFileViewModel.FileName + ".123";
				if (CurveFileViewModel.File == null)
				{
					CurveFileViewModel.File = new TunePlusFile
					{
						FileName = CurveFileViewModel.FileName,
						IgnitionTiming = DisplayCurve,
						No = 1,
						IsNew = true
					};
				}
				else
				{
					CurveFileViewModel.File.FileName = CurveFileViewModel.FileName;
				}

				// IsNew and the file reference feed CanSaveFileCurve, so the save command is
				// rechecked.
				SaveFileCurveCommand.ChangeCanExecute();
				RaisePropertyChanged(nameof(DisplayCurve));
			});

			AppViewModel.ShowSaveCurveFile(EditCurveFileViewModel);
		}


		public Command SaveFileCurveCommand
		{
			get { return _saveFileCurve ?? (_saveFileCurve = new Command(SaveFileCurve, CanSaveFileCurve)); }
		}

		/// <summary>
		/// A new file can be saved even when identical. An existing one needs a changed curve or
		/// description. EditCurveFileViewModel is set by ShowFile or EditCurveInformation, so one
		/// of them must have run.
		/// </summary>
		public bool CanSaveFileCurve()
		{
			if (DisplayCurve == null) return false;
			if (!DisplayCurve.Validate()) return false;

			if (CurveFileViewModel == null) return false;
			if (CurveFileViewModel.File == null) return false;

			var isDifferent = DisplayCurve.IsDifferent(CurveFileViewModel.File.IgnitionTiming);
			var isDescriptionDifferent = DisplayCurve.IsDescriptionDifferent(CurveFileViewModel.File.IgnitionTiming);

			if (!CurveFileViewModel.File.IsNew && !isDifferent && !isDescriptionDifferent) return false;

			if (EditCurveFileViewModel == null) return false;
			if (IsReadingWriting) return false;
			return true;
		}

		private async void SaveFileCurve()
		{
			if (!CanSaveFileCurve()) return;

			// prepare file to publish	
			CurveFileViewModel fileVm = CurveFileViewModel.Copy();
			fileVm.File.IgnitionTiming = DisplayCurve.Copy();
			fileVm.LoadDescription(fileVm.File.IgnitionTiming.Description);

			var fileService = DependencyService.Get<ITuneFileService>();
			var exists = fileService.Exists(fileVm.File);
			bool doWrite = true;
			if (exists)
			{
				IConfirmationResult confirm = await AppViewModel.DisplayConfirmationAsync("Overwrite file?", "Overwrite the file '" + fileVm.File.FileName + "'?", new[] { "Cancel", "Overwrite" });
				doWrite = confirm.Ok;
			}

			// we have the file to write
			if (doWrite)
			{
				AppViewModel.Settings.LastAuthor = fileVm.File.IgnitionTiming.Description.Author;
				// Clears IsNew on the current view model before it is replaced by the copy written
				// below.
				CurveFileViewModel.File.IsNew = false;

				// write the file
				fileService.SaveFile(fileVm.File);

				// publish to interface
				CurveFileViewModel = fileVm;
			}

			// save setting what is current loaded file
			if (Tune.Connected && Tune.IgnitionCurve1 != null && !Tune.IgnitionCurve1.IsDifferent(DisplayCurve))
			{
				_tuneSettings.SetLastFile(Tune.SerialNumber, CurveFileViewModel.FileName);
			}

			if (doWrite)
			{
				NotificationService.ShowToast("Saved curve file: '" + fileVm.FileName + "'");
			}
			SaveFileCurveCommand.ChangeCanExecute();
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Marshalled to the main thread because it is also reached from the store callback and
		/// after awaits. The handlers for these commands update bound controls.
		/// </summary>
		private void RaiseExecuteChanged()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				OpenFileCurveCommand.ChangeCanExecute();
				SaveFileCurveCommand.ChangeCanExecute();
				StoreCurveCommand.ChangeCanExecute();
				ReadCurveCommand.ChangeCanExecute();
				EditAdvanceCurveCommand.ChangeCanExecute();
				EditVacuumCurveCommand.ChangeCanExecute();
			});
		}


		/// <summary>
		/// Files are compared by name. Deleting the shown file resets the selection to a
		/// placeholder with no file rather than null, which the code reading
		/// CurveFileViewModel.File relies on.
		/// </summary>
		public void FileDeleted(CurveFileViewModel deletedFile)
		{
			if (CurveFileViewModel == null || deletedFile == null) return;

			if (deletedFile.FileName == CurveFileViewModel.FileName)
			{
				CurveFileViewModel = new CurveFileViewModel(null, 1);
			}
		}

		#endregion
	}
}
