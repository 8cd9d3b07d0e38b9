/*
 * Client kinds; None is first, so it is 0 and the default value.
 */
namespace weldeRel.Classes
{
    public enum ClientType
    {
        None,
        Desktop,
        WorkflowHost
    }
}
