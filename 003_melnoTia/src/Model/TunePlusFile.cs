/*
 * Describes a tune file with its path, timestamp and ignition timing, and makes it sortable by
 * name.
 */
namespace _melnoTia.Model
{
    using _123Helpers;
    using System;

    public class TunePlusFile : BaseObject, IComparable
    {
        public int No { get; set; }

        public string FullPath { get; set; }

        public string FileName { get; set; }

        public DateTime LastModified { get; set; }

        public IgnitionTiming IgnitionTiming { get; set; }

        public bool IsNew { get; set; }
        /// <summary>
        /// Compares the other file's name with this one, so sorting puts names in descending order,
        /// e.g. "b" before "a".
        /// </summary>
        public int CompareTo(object obj)
        {
            return (obj as TunePlusFile).FileName.CompareTo(FileName);
        }

        /// <summary>
        /// FileName is copied first, so the Replace call leaves the path unchanged. LastModified
        /// becomes the current time, and IsNew keeps its default of false.
        /// </summary>
        public TunePlusFile Copy()
        {
            TunePlusFile copy = new TunePlusFile();
            copy.No = No;
            copy.FileName = FileName;
            copy.FullPath = string.IsNullOrEmpty(FullPath) ? null : FullPath.Replace(FileName, copy.FileName);
            copy.LastModified = DateTime.Now;
            copy.IgnitionTiming = IgnitionTiming.Copy();
            return copy;
        }
    }
}
