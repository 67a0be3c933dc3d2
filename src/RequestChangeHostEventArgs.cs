/*
 * Event data asking either to activate the remoter on a host URL or to deactivate it.
 */
using System;

namespace WindRemoter
{
    public class RequestChangeHostEventArgs : EventArgs
    {
        public string HostURL { get; set; }
        public bool ActiveRemoter { get; set; }
    }
}
