/*
 * Status update for a store dialog: a message, the brush to draw it with, and an optional progress
 * value.
 */
using System.Windows.Media;

namespace melvaLia.GUI.Client.Classes
{
    public class StoreDialogStatusArgs
    {
        public string Text
        {
            get;
            set;
        }

        public Brush TextColor
        {
            get;
            set;
        }

        public double ProgressValue
        {
            get;
            set;
        }

        public StoreDialogStatusArgs(string text, Brush textColor)
        {
            Text = text;
            TextColor = textColor;
            // Defaults to -1 when no progress is given; the three-argument constructor chains here
            // and then overwrites it.
            ProgressValue = -1;
        }

        public StoreDialogStatusArgs(string text, Brush textColor, double progress) : this(text, textColor)
        {
            ProgressValue = progress;
        }
    }
}
