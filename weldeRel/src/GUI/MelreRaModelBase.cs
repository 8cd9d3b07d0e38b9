/*
 * Declares the kinds of panel message, and an interface for in-page controls that report closing
 * through a bool event and expose their window and title.
 */
using System.Windows;
using System;

namespace weldeRel.GUI
{
    public enum MelreRaMessageType
    {
        Loading,
        Instructions,
        Warning,
        Error,
        None
    }

    public interface IClosableInPageControl {
        event Action<bool> CloseOutAction;
        Window CurentWindow { get; set; }
        String Title { get; set; }
    }
}
