using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _123Helpers;
using _melnoTia.Model;
using _melnoTia.Service;
using Xamarin.Forms;

[assembly: Dependency(typeof(_melnoTiaAndroid.TuneFileService))]

namespace _melnoTiaAndroid
{
	/// <summary>
	/// Keeps each curve file as Tune XML (TunePlusFileImportExport) under its file name in the
	/// app's documents folder. Curve files end in ".123".
	/// </summary>
	public class TuneFileService : ITuneFileService
	{
		private static readonly SystemLog _log = new SystemLog(typeof(TuneFileService));

		private static string Folder
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
		}

		/// <summary>
		/// The curve files that hold a curve, in file name order.
		/// </summary>
		public List<TunePlusFile> GetFiles()
		{
			return Directory.GetFiles(Folder, "*.123")
				.Select(Path.GetFileName)
				.OrderBy(name => name, StringComparer.Ordinal)
				.Select(GetFile)
				.Where(file => file != null)
				.ToList();
		}

		/// <summary>
		/// Null when the file is missing or holds no curve.
		/// </summary>
		public TunePlusFile GetFile(string fileName)
		{
			var path = Path.Combine(Folder, fileName);
			if (!File.Exists(path))
			{
				return null;
			}

			var timing = new TunePlusFileImportExport().FromXml(File.ReadAllText(path));
			if (timing == null)
			{
				return null;
			}

			return new TunePlusFile
			{
				FullPath = path,
				FileName = fileName,
				LastModified = File.GetLastWriteTime(path),
				IgnitionTiming = timing
			};
		}

		public bool Exists(TunePlusFile file)
		{
			return File.Exists(Path.Combine(Folder, file.FileName));
		}

		/// <summary>
		/// Writes the file's curve under its file name, replacing a file of that name, and sets its
		/// FullPath and LastModified.
		/// </summary>
		public bool SaveFile(TunePlusFile file)
		{
			var path = Path.Combine(Folder, file.FileName);
			try
			{
				File.WriteAllText(path, TunePlusFileImportExport.ToXml(file.IgnitionTiming));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				_log.Error("Cannot save curve file " + file.FileName, e);
				return false;
			}

			file.FullPath = path;
			file.LastModified = File.GetLastWriteTime(path);
			return true;
		}

		/// <summary>
		/// False when there is no such file or it cannot be deleted.
		/// </summary>
		public bool DeleteFile(TunePlusFile file)
		{
			var path = Path.Combine(Folder, file.FileName);
			if (!File.Exists(path))
			{
				return false;
			}

			try
			{
				File.Delete(path);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				_log.Error("Cannot delete curve file " + file.FileName, e);
				return false;
			}

			return true;
		}
	}
}
