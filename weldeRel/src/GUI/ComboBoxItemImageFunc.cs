/*
 * Holds one combo box entry: an image URI and display text to show, plus a bool-returning callback
 * that the constructor stores unchanged for later invocation.
 */
using System.Windows.Controls;
using System;
using System.Windows;
using weldeRel.Data;
using weldeRel.Settings;

namespace weldeRel.GUI
{
    public class ComboBoxItemImageFunc
    {
        public string ImageUri { get; set; }
        public String Text { get; set; }
        public Func<bool> ActionFunction { get; set; }

        public ComboBoxItemImageFunc(string image, string name, Func<bool> dFunc)
        {
            this.ImageUri = image;
            Text = name;
            ActionFunction = dFunc;
        }
    }
}
