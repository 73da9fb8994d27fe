// Plays Android for the app: starts the stand-in phone with the app's launcher activity (handing
// it the file named on the command line, if any) and runs the console screen until "quit" or the
// end of input, then leaves the app as the home key does.
using System;
using _melnoTiaAndroid;
using Stubs;

Phone.Launch<MainActivity>(args.Length > 0 ? args[0] : null);
Screen.Run(Console.In, Console.Out);
Phone.Pause();
