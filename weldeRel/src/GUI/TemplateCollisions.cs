using System;

namespace weldeRel.GUI
{
    /// <summary>
    /// The server refused to store a template because its library already has one of that name.
    /// </summary>
    public class TemplateColission : Exception
    {
        public TemplateColission(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The server refused to store a template library because one of that name exists.
    /// </summary>
    public class TemplateLibColisions : Exception
    {
        public TemplateLibColisions(string message)
            : base(message)
        {
        }
    }
}
