/*
 * Event data carrying the previous and the new core connection state.
 */
using System;
using Wind.Data;

namespace WindRemoter
{
    public class CoreConnectionStateChangedEventArgs : EventArgs
    {
        public CoreConnectionState NewState { get; set; }
        public CoreConnectionState OldState { get; set; }
    }
}
