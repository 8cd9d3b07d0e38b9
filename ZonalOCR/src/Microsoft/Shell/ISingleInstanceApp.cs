/*
 * A single method that receives a list of command-line argument strings and returns a bool.
 */
using System.Collections.Generic;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
