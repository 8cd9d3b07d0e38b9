/*
 * Choices when a stored file already exists, with AskUser as the zero default.
 */
namespace e4Classes {
    public enum FileStoreActionIfExists { AskUser = 0, Skip = 1, Overwrite = 2 }
}
