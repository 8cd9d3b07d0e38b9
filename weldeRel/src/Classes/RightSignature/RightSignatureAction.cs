/*
 * Lists five actions: account setup, sending, templates, storing a signed document and dashboard.
 */
namespace weldeRel.Classes.RightSignature {
    public enum RightSignatureAction { AccountSetup, SendADocument, Templates, StoreSignedDocument, Dashboard }
}
