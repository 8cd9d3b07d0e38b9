using System;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// The payload of INativeMethodsEvents.RaiseEvent: the name of the page's callback (or error
    /// handler) and the value handed to it.
    /// </summary>
    public class NatineMethodsEventArgs : EventArgs
    {
        public NatineMethodsEventArgs(string name, object argument)
        {
            Name = name;
            Argument = argument;
        }

        public string Name { get; private set; }

        public object Argument { get; private set; }
    }
}
