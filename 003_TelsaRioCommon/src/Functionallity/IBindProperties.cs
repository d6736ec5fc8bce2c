/*
 * Contract for objects that add their property subscriptions to a binding list the caller owns.
 */
using System;
using System.Collections.Generic;

namespace TelsaRio.Common.Functionallity
{
    public interface IBindProperties
    {
        void InitializeBindings(List<IDisposable> bindings);
    }
}
