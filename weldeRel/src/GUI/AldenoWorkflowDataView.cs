namespace weldeRel.GUI
{
    /// <summary>
    /// A document in one of the workflow lists (assigned to me, tracked, finished), as a grid row.
    /// </summary>
    public class AldenoWorkflowDataView
    {
        public long DocID { get; set; }

        public string DocName { get; set; }

        public long UserAssignedID { get; set; }

        public string UserAssignedName { get; set; }

        public bool UserCanOpen { get; set; }

        public bool DocIsDeleted { get; set; }
    }
}
