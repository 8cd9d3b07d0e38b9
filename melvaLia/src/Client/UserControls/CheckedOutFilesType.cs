/*
 * Three cases for checked-out files: warn on log out, warn on unexpected close, or none.
 */
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls
{
    public enum CheckedOutFilesType
    {
        LogOutWarning,
        UnexpectedCloseWarning,
        NoWarning
    }
}
