using System.Drawing;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Represents the area occupied by a bubble within a field being analyzed by an OmrProcessor object.
    /// </summary>
	public class OmrBubbleResult
	{
		/// <summary>
		/// Rectangle is a value type, so Area hands out a copy and callers cannot move the stored
		/// bubble area through it.
		/// </summary>
		private Rectangle				area;

		/// <summary>
		/// Built only inside the assembly from worker output. markState arrives already cast from
		/// the worker's integer code.
		/// </summary>
		internal OmrBubbleResult( Rectangle area,
								  int			markDensity,
								  string		value,
								  MarkState		markState )
		{
			this.area			= area;
			MarkDensity			= markDensity;
			Value				= value;
			MarkState			= markState;
		}

        /// <summary>
        /// The object's Rectangle that represents its area.
        /// </summary>
		public Rectangle Area
		{													   
			get { return area; }
		}

        /// <summary>
        /// Determines how strongly the mark within the bubble appears to filled in. Larger numbers indicate that 
        /// there is more black inside the bubble. The MarkDensity for a blank space will be a low number (around 0-20). 
        /// A &quot;typical&quot; mark on a that is filled in that appears &quot;medium&quot;-dark will have a value
        /// probably in the 30-60 range (keep in mind that a correctly filled mark may not appear to the human eye to
        /// be filled in as much as &quot;medium&quot;; in order for the best accuracy it must have a high and constant 
        /// contrast). A very bold mark that is filled in completely will generally have a value over 120.
        /// </summary>
		public int MarkDensity
		{
			// Every value is fixed by the constructor, and the private setters keep a result
			// read-only for callers.
			get; private set;
		}

        /// <summary>
        /// The string representation of the bubble's value. This value is defined by the FormFix zone editor.
        /// </summary>
		public string Value
		{
			get; private set;
		}

        /// <summary>
        /// Gets an enum value indicating the result of analyzing the area occupied by the bubble.
        /// With regard to any thresholds that are configured, any of the following enum values may 
        /// be returned: MarkState.Marked, MarkState.Unknown, or MarkState.Unmarked.
        /// </summary>
		public MarkState MarkState
		{
			get; private set;
		}
	}
}
