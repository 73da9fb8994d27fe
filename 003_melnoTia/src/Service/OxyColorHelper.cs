/*
 * Converts a Xamarin.Forms Color, whose channels run from 0 to 1, into an OxyPlot color by scaling
 * each channel to 0–255 and rounding.
 */
using System;
using Xamarin.Forms;

namespace _melnoTia.Service
{
    public static class OxyColorHelper
    {
	    public static OxyPlot.OxyColor FromColor(Xamarin.Forms.Color color)		
        {
            var r = (byte)Math.Round(255 * color.R);
            var g = (byte)Math.Round(255 * color.G);
            var b = (byte)Math.Round(255 * color.B);
            var a = (byte)Math.Round(255 * color.A);

            return OxyPlot.OxyColor.FromArgb(a, r, g, b);
        }
    }
}
