/*
 * A settings list that recycles row cells and passes each tap on to the tapped row's view model.
 */
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class SettingListView : ListView
    {
        public SettingListView()
            : base(ListViewCachingStrategy.RecycleElement)
        {
            
            ItemTapped += OnItemTapped;

            Style = SharedStyles.GetStyle(SharedStylesEnum.SettingList);

            Effects.Add(Effect.Resolve("torvolio.ListDisableScrollEffect"));
            
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            var item = e.Item as _123FormsControls.ViewModels.BaseEntryViewModel;
            if (item == null)
            {
                return;
            }

            // Items that are not a BaseEntryViewModel are ignored, and neither the tap handling
            // nor the selection reset runs for them.
            item.OnTapped();


            //Explicitly de-select the item
            SelectedItem = null;
        }
    }
}
