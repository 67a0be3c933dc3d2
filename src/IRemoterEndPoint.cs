/*
 * Abstract base for a connection to a remote wind device: subclasses implement activation,
 * acquisition control and data queries, and report what they learn through the WNDRemoter assigned
 * to Consumer.
 */
using System;
using Wind.Data;

namespace WindRemoter
{
    public abstract class IRemoterEndPoint
    {
        private WNDRemoter _consumer;

        public abstract void ActivingAsync();
        public abstract void Deactive();
        public abstract bool StartAcq(int resolution);
        public abstract void StopAcq();
        public abstract void BeginQueryWindData(DateTime dtFrom, DateTime dtTo);
        public abstract WindDataBin ReadNextRealtimeWindData();

        public WNDRemoter Consumer
        {
            get { return _consumer; }
            set
            {
                // Assigning the same consumer again does not call OnConsumerChanged.
                if (_consumer != value)
                {
                    WNDRemoter oldConsumer = _consumer;
                    _consumer = value;
                    OnConsumerChanged(oldConsumer, _consumer);
                }
            }
        }

        private void OnConsumerChanged(WNDRemoter oldConsumer, WNDRemoter newConsumer)
        {
        }
    }
}
