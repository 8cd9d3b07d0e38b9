/*
 * Permission levels numbered 1 to 5, so default zero matches none, plus three workflow display
 * options.
 */
namespace melvaLia.GUI.Client.UserControls
{
    public enum PermissionToCheckType
    {
        View = 1,
        Open = 2,
        Edit = 3,
        Delete = 4,
        Admin = 5
    }

    public enum SelectWorkflowOptions
    {
        ShowAll,
        ShowOnlyWhenStartingActionIsStore,
        ShowOnlyWhenStartingActionIsNotStore
    }
}
