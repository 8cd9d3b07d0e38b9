/*
 * Callback taking a sender and ProgressStreamReportEventArgs, returning nothing.
 */
namespace weldeRel.Util
{
	public delegate void ProgressStreamReportDelegate(object sender, ProgressStreamReportEventArgs args);
}
