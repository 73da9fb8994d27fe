/*
 * A labelled text field: an icon, an entry with a placeholder and an optional trailing label, laid
 * out in a grid from the base field. The final text goes to updatedValue when the entry loses
 * focus or completes. Every edit goes to textChangedValue, if one is given.
 */
using System;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class StringEntryField : BaseField
    {
        /// <summary>
        /// Chains with a null trailing label, so only the icon and the entry are added.
        /// </summary>
        public StringEntryField(string icon, string placeholder, Action<string> updatedValue)
            : this(icon, placeholder, null, updatedValue)
        {

        }

        public StringEntryField(string icon, string placeholder, string labelAfter, Action<string> updatedValue, Action<string> textChangedValue = null)
        {
            var layout = CreateLayout(true, 50, 1);

            Icon = GetIcon(icon);
            Entry = GetEntry(placeholder, "");

            layout.Children.Add(Icon, 0, 0);
            layout.Children.Add(Entry, 1, 0);

            if (labelAfter != null)
            {
                LabelAfter = GetLabel(labelAfter);
                LabelAfter.VerticalOptions = LayoutOptions.End;
                // Matching the entry's font size and bottom alignment lines the label up with the
                // entry text.
                LabelAfter.FontSize = Entry.FontSize;
                layout.Children.Add(LabelAfter, 2, 0);
            }

            // Both events report the same text, so pressing return and then leaving the field can
            // call updatedValue twice with an unchanged value.
            Entry.Unfocused+=delegate(object sender, FocusEventArgs args)
            {
                updatedValue(Entry.Text);
            };
            Entry.Completed += delegate(object sender, EventArgs args)
            {
                updatedValue(Entry.Text);
            };
            Entry.TextChanged += delegate(object sender, TextChangedEventArgs args)
            {
                textChangedValue?.Invoke(Entry.Text);
            };

            Content = layout;
        }

        public string Text
        {
            get { return Entry.Text; }
            set { Entry.Text = value; }
        }

        public FFImageLoading.Svg.Forms.SvgCachedImage Icon { get; private set; }
        public Xfx.XfxEntry Entry { get; private set; }
        public Label LabelAfter { get; private set; }

    }
}
