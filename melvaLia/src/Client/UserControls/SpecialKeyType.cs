/*
 * Three special key kinds; QBIntegration, being zero, is the default value.
 */
namespace melvaLia.GUI.Client.UserControls
{
    public enum SpecialKeyType
    {
        QBIntegration,
        ZonalLicenses,
        AutomatedWorkflow
    }
}
