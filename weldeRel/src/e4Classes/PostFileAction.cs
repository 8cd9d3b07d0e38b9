/*
 * Three follow-up choices for a file, with None as the zero default.
 */
namespace e4Classes {
    public enum PostFileAction {None=0, Delete =1, DeleteExceptOnError =2 }
}
