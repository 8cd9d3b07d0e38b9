/*
 * Notification payload holding content, a link, an action string, a command and a message ID
 * limited to a small range.
 */
using System;

using Newtonsoft.Json;

namespace weldeRel.Data
{
    public class NotifyObject
    {
        public enum NotifyObjectCommand
        {
            NoOpp,
            Update,
            Execute
        }

        /// <summary>
        /// title is stored as Content. With this constructor, Action stays null and Command is
        /// NoOpp.
        /// </summary>
        public NotifyObject(string link, string title)
        {
            this.link = link;
            this.content = title;
        }

        /// <summary>
        /// Unlike the two-argument constructor, this one leaves no string null.
        /// </summary>
        public NotifyObject()
        {
            Action = String.Empty;
            Content = String.Empty;
            Link = String.Empty;
        }

        private string content;
        private string link;
        private int mID = -1;

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public string Link
        {
            get { return link; }
            set { link = value; }
        }

        public NotifyObject.NotifyObjectCommand Command { get; set; }

        public string Action { get; set; }

        /// <summary>
        /// Accepts only 1 to 4. Any other value, including 0 and 5, is stored as -1, which is also
        /// the default.
        /// </summary>
        public int messageID
        {
            get { return mID; }
            set
            {
                if (value < 5 && value > 0)
                {
                    mID = value;
                }
                else
                {
                    mID = -1;
                }
            }
        }
    }
}
