using weldeRel.GUI;
using Infragistics.Windows.Editors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    /// <summary>
    /// Outcome of sending a document; UpgradeAccount means the account must be upgraded first.
    /// </summary>
    public enum SendDocumentAction
    {
        None,
        UpgradeAccount,
        Error
    }
}
