using weldeRel.GUI;
using Infragistics.Windows.Editors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    /// <summary>
    /// Outcome of sending a document; UpgradeAccount means the account must be upgraded first
    /// (set when the server reports an exceeded trial). Also tells the host what to do after
    /// RightSignatureSendADocument closes.
    /// </summary>
    public enum SendDocumentAction
    {
        None,
        UpgradeAccount,
        Error,
        Completed,
        ReloadGrid,
        Cancel,
        Sent
    }
}
