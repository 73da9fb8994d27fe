/*
 * Holds descriptive text for a tune and compares or copies it.
 */
namespace _melnoTia.Model
{
    using System;

    public class TunePlusDescription
    {
        public string Author { get; set; }

        public string Brand { get; set; }

        public string Model { get; set; }

        public string Engine { get; set; }

        public string Comments { get; set; }

        public DateTime DateModified { get; set; }

        /// <summary>
        /// A null argument counts as different. Otherwise the five text fields are compared with
        /// ordinal string equality. DateModified is not compared, so two descriptions that differ
        /// only in date count as the same.
        /// </summary>
        public bool IsDifferent(TunePlusDescription otherTimingDescription)
        {
            if (otherTimingDescription == null)
            {
                return true;
            }

            if (Author != otherTimingDescription.Author)
            {
                return true;
            }

            if (Brand != otherTimingDescription.Brand)
            {
                return true;
            }

            if (Model != otherTimingDescription.Model)
            {
                return true;
            }

            if (Engine != otherTimingDescription.Engine)
            {
                return true;
            }

            if (Comments != otherTimingDescription.Comments)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies all six properties, DateModified included. Because strings are immutable, later
        /// edits to either object do not affect the other.
        /// </summary>
        public TunePlusDescription Copy()
        {
            return new TunePlusDescription {
                Author = Author,
                Brand = Brand,
                Model = Model,
                Engine = Engine,
                Comments = Comments,
                DateModified = DateModified
            };
        }
    }
}
