/*
 * Contract for types that publish NatineMethodsEventArgs notifications through RaiseEvent.
 */
using Microsoft.Win32.SafeHandles;
using System;

namespace melvaLia.GUI.Client.UserControls
{
    public interface INativeMethodsEvents
    {
        event EventHandler<NatineMethodsEventArgs> RaiseEvent;
    }
}
