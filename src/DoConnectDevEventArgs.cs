/*
 * Event data carrying the text typed as a device connect string.
 */
using System;

namespace WindRemoter
{
    public class DoConnectDevEventArgs : EventArgs
    {
        public string DevConnectString { get; set; }
    }
}
