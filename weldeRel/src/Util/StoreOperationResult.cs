namespace weldeRel.Util
{
    /// <summary>
    /// Callers must check Failed first, since MayBeRepeated still means the store succeeded.
    /// </summary>
    public enum StoreOperationResult
    {
        Completed,  // The store operation completed successfully.
        Failed,     // The store failed (see the error message).
        MayBeRepeated,  // The store has succeeded and may be repeated due to the editing state of the slip.
        SUCCESS,        // The client stored the file on the server.
        NO_CONNECTION,  // The server could not be reached or refused the store.
        UNKNOWN_ERROR   // The store failed otherwise; the client offers to try again.
    }

}
