namespace weldeRel.Data
{
    /// <summary>
    /// One action that may be logged for one kind of audit item. The audit log code of an entry
    /// is itemValue + actionValue.
    /// </summary>
    public class AuditItemActionHookup
    {
        public long itemValue;
        public long actionValue;

        public AuditItemActionHookup(AldenoAuditLogItem item, AldenoAuditLogAction action)
        {
            itemValue = (long)item;
            actionValue = (long)action;
        }
    }
}
