using System;

namespace TelsaRio.Common.Services.Delta.Messages
{
    // A messag that is "on the way out", i.e. a model is retired and Delta becomes unusable
    public interface ISunsetMessage : IMessage
    {
        /// <summary>
        /// Extra fields for a retirement or discontinuation notice.
        /// </summary>
        String ImageName { get; }
        String DismissButtonText { get; }
        String LinkButtonText { get; }
        String Link { get; } // may be NULL -> no link button?
        bool Retirement { get; } // True: Retirement, False: Discontinued
    }
}
