/*
 * Event data holding the old and new resolution for a parameter change.
 */
using System;

namespace WindRemoter
{
    public class DetectParametersChangedEventArgs : EventArgs
    {
        public float OldResolution { get; set; }
        public float NewResolution { get; set; }
    }
}
