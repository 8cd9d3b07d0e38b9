/*
 * Same outcomes as SendDocumentAction, without Completed and ReloadGrid, for template sends.
 */
namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    public enum SendDocumentFromTemplateAction
    {
        None,
        UpgradeAccount,
        Error,
        Cancel,
        Sent
    }
}
