/*
 * Declares CommandEnabled, a parameterless callback that reports whether a command may run.
 */
using TelsaRio.Common.Common;

namespace TelsaRio.Common.ViewModels
{
    public delegate bool CommandEnabled();
}
