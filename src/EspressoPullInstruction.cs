/*
 * Holds a data URL, a key and a list of key field names, which starts empty, and defines EventArgs
 * that carry an integer progress value for parse-views events.
 */
using System;
using System.Collections.Generic;
using RalneVio.Classes.EspressoClasses;

namespace RalneVio.Classes
{
    class EspressoPullInstruction
    {
        public EspressoPullInstruction()
        {
            this.KeyFieldNames = new List<string>();
        }

        public string DataUrl { get; set; }
        public string DataKey { get; set; }

        public List<string> KeyFieldNames { get; set; }
    }

    public class ParseViewsEventArgs : EventArgs
    {
        public int CurrentProgress { get; set; }

        public ParseViewsEventArgs(int _CurrentProgress)
        {
            CurrentProgress = _CurrentProgress;
        }
    }
}
