/*
 * Carries sender and receiver types for a refresh, plus FromCommand, which starts false.
 */
using System;

namespace ZonalOCR.Messaging
{
    public class RefreshReceived
    {
        public Type Sender { get; set; }
        public Type Receiver { get; set; }

        public bool FromCommand { get; set; }

        public RefreshReceived()
        {
            FromCommand = false;
        }
    }
}
