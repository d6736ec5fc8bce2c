using System;
using System.IO;
using StandIn;
using Xunit;

namespace TelsaRio.Tests
{
    /// <summary>One phone per test run: the app is started once, as the example starts it.</summary>
    public sealed class PhoneFixture
    {
        public PhoneFixture()
        {
            Phone.Start(typeof(TelsaRio.Droid.StartActivity).Assembly, Path.Combine(Path.GetTempPath(), "telsario-tests-" + Guid.NewGuid()));
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
