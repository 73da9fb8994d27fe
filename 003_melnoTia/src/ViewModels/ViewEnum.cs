/*
 * Four selectable views; Dashboard is first, so it is the default.
 */
using System.Runtime.CompilerServices;
using _melnoTia.Model;
using _melnoTia.Service;

namespace _melnoTia.ViewModels {
    public enum ViewEnum { Dashboard, Settings, Tuning, EditCurve }
}
