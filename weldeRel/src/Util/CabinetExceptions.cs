/*
 * Defines exception types that each derive from ApplicationException and add only a parameterless
 * constructor, so they carry no message, inner exception or data, and a catch block can tell one
 * failure from another only by its type.
 */
using System;

namespace weldeRel.Util
{
    public class CabinetAlreadyExistsException : ApplicationException
    {
        /// <summary>
        /// With no arguments, the base constructor supplies the framework's generic default
        /// message, so any text a log shows comes from ApplicationException.
        /// </summary>
        public CabinetAlreadyExistsException()
        {
        }
    }

    public class DrawerAlreadyExistsException : ApplicationException
    {
        public DrawerAlreadyExistsException()
        {
        }
    }

    public class UserAlreadyExistsException : ApplicationException
    {
        public UserAlreadyExistsException()
        {
        }
    }

    public class CabinetNotFoundException : ApplicationException
    {
        public CabinetNotFoundException()
        {
        }
    }

    public class DrawerNotFoundException : ApplicationException
    {
        public DrawerNotFoundException()
        {
        }
    }

    public class TemplateNotFoundException : ApplicationException
    {
        public TemplateNotFoundException()
        {
        }
    }

    /// <summary>
    /// Like the others, this type stores no values, so a handler needing details must take them
    /// from its own context.
    /// </summary>
    public class FileAlreadyCheckedOutException : ApplicationException
    {
        public FileAlreadyCheckedOutException()
        {
        }
    }

    public class SearchAlreadyExistsException : ApplicationException
    {
        public SearchAlreadyExistsException()
        {
        }
    }

    public class CommentAlreadyExistsException : ApplicationException
    {
        public CommentAlreadyExistsException()
        {
        }
    }

    public class ErrorInsertingNewRowException : ApplicationException
    {
        public ErrorInsertingNewRowException()
        {
        }
    }

    public class ErrorDeletingRowException : ApplicationException
    {
        public ErrorDeletingRowException()
        {
        }
    }

    public class ErrorAddingTableException : ApplicationException
    {
        public ErrorAddingTableException()
        {
        }
    }

    /// <summary>
    /// A catch of ApplicationException also catches this type and every sibling here, since none
    /// derives from another.
    /// </summary>
    public class ErrorUpdatingOrInsertinNewRowException : ApplicationException
    {
        public ErrorUpdatingOrInsertinNewRowException()
        {
        }
    }
}
