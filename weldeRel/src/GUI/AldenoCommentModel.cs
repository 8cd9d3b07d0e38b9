using System;
using weldeRel.Data;

namespace weldeRel.GUI
{
    /// <summary>
    /// A comment on a document.
    /// </summary>
    public class AldenoCommentModel : ModelBase
    {
        public AldenoCommentModel(AldenoDocModel doc)
            : this(new AldenoComment(), doc)
        {
            Comment.DocID = doc.DocID;
        }

        public AldenoCommentModel(AldenoComment comment, AldenoDocModel doc)
        {
            Comment = comment;
            Doc = doc;
        }

        public AldenoComment Comment { get; private set; }

        public AldenoDocModel Doc { get; private set; }

        public long DocID
        {
            get { return Comment.DocID; }
            set { Comment.DocID = value; }
        }

        public string Description
        {
            get { return Comment.Description; }
            set { Comment.Description = value; Changed("Description"); }
        }

        /// <summary>
        /// Stores the comment as the current user's; false when it could not be stored.
        /// </summary>
        public bool Save()
        {
            Comment.CreatedByUserID = AldenoUser.Current.UserID;
            if (Comment.CreatedDate == DateTime.MinValue)
                Comment.CreatedDate = DateTime.Now;
            AldenoComment saved = GuiServer.Call("AldenoCommentModel", c => c.DocSaveComment(Comment), null);
            if (saved == null)
                return false;
            Comment = saved;
            return true;
        }

        public bool Delete()
        {
            return GuiServer.Call("AldenoCommentModel", c => c.DocDeleteComment(Comment), false);
        }
    }
}
