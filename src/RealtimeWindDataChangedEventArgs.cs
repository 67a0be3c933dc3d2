/*
 * Event data holding the previous and replacement wind data bins for a realtime update.
 */
using System;

namespace WindRemoter
{
    public class RealtimeWindDataChangedEventArgs : EventArgs
    {
        public Wind.Data.WindDataBin OldWindData { get; set; }
        public Wind.Data.WindDataBin NewWindData { get; set; }
    }
}
