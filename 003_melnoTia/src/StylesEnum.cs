/*
 * Names the style groups for the points list and the dashboard page.
 */
namespace _melnoTia
{
    using Xamarin.Forms;
    using Color = Xamarin.Forms.Color;

    public enum StylesEnum
    {
        PointsList,
        DashboardPage

    }
}
