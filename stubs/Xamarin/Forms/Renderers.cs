// Stand-in for the Forms Android platform's renderer and effect bases
// (Xamarin.Forms.Platform.Android.dll): each renderer is a native view group holding its Forms
// element (Element) and the native view it made for it (Control): an EditText that keeps the
// entry's text in step both ways, an ImageView showing the image's source, a ListView, a cell view.
// SetElement (internal) is how the screen attaches an element, as the platform does.
using System;
using System.ComponentModel;
using Xamarin.Forms.Internals;
using AContext = global::Android.Content.Context;
using AListView = global::Android.Widget.ListView;
using AView = global::Android.Views.View;
using AViewGroup = global::Android.Views.ViewGroup;
using EditText = global::Android.Widget.EditText;
using ImageView = global::Android.Widget.ImageView;

namespace Xamarin.Forms.Platform.Android
{
    // How the screen gives a renderer its element.
    internal interface IElementRenderer
    {
        void SetElement(Element element);
    }

    // How the screen asks a cell renderer for a cell's native view.
    internal interface ICellRenderer
    {
        AView GetCell(Cell item, AView convertView, AViewGroup parent, AContext context);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        internal ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            int argb = (int)(255 * self.A) << 24 | (int)(255 * self.R) << 16 | (int)(255 * self.G) << 8 | (int)(255 * self.B);
            return new global::Android.Graphics.Color(argb);
        }
    }

    public class EntryRenderer : AViewGroup, IRegisterable, IElementRenderer
    {
        public EntryRenderer(AContext context) : base(context)
        {
        }

        public Entry Element { get; private set; }

        public EditText Control { get; private set; }

        /// <summary>
        /// Only the text is carried to the EditText here; the Xamarin.Forms EntryRenderer also
        /// applies the entry's placeholder, colours, font, keyboard and its other properties.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                Control = new EditText(Context);
                AddView(Control);
                Control.TextChanged += (sender, args) =>
                {
                    string text = args.Text.ToString();
                    if (Element != null && Element.Text != text)
                    {
                        ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, text);
                    }
                };
            }
            Control.Text = e.NewElement.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
            }
            base.Dispose(disposing);
        }

        void IElementRenderer.SetElement(Element element)
        {
            Entry old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (Entry)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<Entry>(old, Element));
        }

        private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control != null && Control.Text != (Element.Text ?? string.Empty))
            {
                Control.Text = Element.Text;
            }
        }
    }

    public class ImageRenderer : AViewGroup, IRegisterable, IElementRenderer
    {
        public ImageRenderer() : base(Forms.Context)
        {
        }

        public Image Element { get; private set; }

        public ImageView Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                Control = new ImageView(Context);
                AddView(Control);
            }
            ShowSource();
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Image.SourceProperty.PropertyName)
            {
                ShowSource();
            }
        }

        void IElementRenderer.SetElement(Element element)
        {
            Image old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (Image)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<Image>(old, Element));
        }

        private void ShowSource()
        {
            if (Control == null)
            {
                return;
            }
            switch (Element?.Source)
            {
                case FileImageSource file:
                    Control.Image = file.File;
                    break;
                case UriImageSource uri:
                    Control.Image = uri.Uri?.ToString();
                    break;
                case null:
                    Control.Image = null;
                    break;
                default:
                    Control.Image = Element.Source.ToString();
                    break;
            }
        }
    }

    public class TableViewRenderer : AViewGroup, IRegisterable, IElementRenderer
    {
        public TableViewRenderer(AContext context) : base(context)
        {
        }

        public TableView Element { get; private set; }

        public AListView Control { get; private set; }

        /// <summary>
        /// The ListView gets no adapter here, so no rows appear, whereas the Xamarin.Forms
        /// TableViewRenderer gives it one built from the table's sections and cells.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                Control = new AListView(Context);
                AddView(Control);
            }
        }

        void IElementRenderer.SetElement(Element element)
        {
            TableView old = Element;
            Element = (TableView)element;
            OnElementChanged(new ElementChangedEventArgs<TableView>(old, Element));
        }
    }

    public class ListViewRenderer : AViewGroup, IRegisterable, IElementRenderer
    {
        public ListViewRenderer(AContext context) : base(context)
        {
        }

        public Xamarin.Forms.ListView Element { get; private set; }

        public AListView Control { get; private set; }

        /// <summary>
        /// No adapter is set here, so the items are never shown natively, unlike the Xamarin.Forms
        /// ListViewRenderer, which fills the native list from the element's items and cells.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                Control = new AListView(Context);
                AddView(Control);
            }
        }

        void IElementRenderer.SetElement(Element element)
        {
            Xamarin.Forms.ListView old = Element;
            Element = (Xamarin.Forms.ListView)element;
            OnElementChanged(new ElementChangedEventArgs<Xamarin.Forms.ListView>(old, Element));
        }
    }

    public class ViewCellRenderer : Java.Lang.Object, IRegisterable, ICellRenderer
    {
        // A recycled cell view is used again for the new cell, as a list does when scrolling.
        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, AContext context)
        {
            // The row view holds only the Cell and no native views for its content, whereas the
            // Xamarin.Forms ViewCellRenderer renders the ViewCell's View into the row.
            CellView view = convertView as CellView ?? new CellView(context);
            view.Cell = item;
            return view;
        }

        AView ICellRenderer.GetCell(Cell item, AView convertView, AViewGroup parent, AContext context)
        {
            return GetCellCore(item, convertView, parent, context);
        }
    }

    // The native view of one list or table row.
    internal sealed class CellView : AViewGroup
    {
        internal CellView(AContext context) : base(context)
        {
        }

        internal Cell Cell { get; set; }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    // Holds the tab bar (TabLayout) and the pages' pager (ViewPager) as its children.
    public class TabbedPageRenderer : global::Android.Views.ViewGroup, IRegisterable, IElementRenderer
    {
        private global::Android.Support.Design.Widget.TabLayout _tabs;

        public TabbedPageRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TabbedPage Element { get; private set; }

        /// <summary>
        /// The pager and the tab bar get no pages or tabs here, whereas the Xamarin.Forms AppCompat
        /// TabbedPageRenderer fills both from the page's children.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            if (e.NewElement != null && _tabs == null)
            {
                AddView(new global::Android.Support.V4.View.ViewPager(Context));
                _tabs = new global::Android.Support.Design.Widget.TabLayout(Context);
                AddView(_tabs);
            }
        }

        void IElementRenderer.SetElement(Element element)
        {
            TabbedPage old = Element;
            Element = (TabbedPage)element;
            OnElementChanged(new ElementChangedEventArgs<TabbedPage>(old, Element));
        }
    }
}
