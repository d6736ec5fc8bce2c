/*
 * Exercises the robot link's frame code directly, with no phone involved. A frame is turned into
 * bytes at one protocol version and read back from a stream. The tests check that an address
 * response survives the round trip unchanged. They check that a frame with a damaged first byte,
 * or with a cut-short string map, is refused with null. The last test checks that a read stuck on
 * a silent stream does not hold up another read.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.RobotCommunications;
using TelsaRio.Common.Services;
using Xunit;

namespace TelsaRio.Tests
{
    public class RobotFrameTests
    {
        private const uint Version = OB.ProtocolVersion_2019041001;

        private static Task<BratazoBinary> ReadBack(byte[] wire)
        {
            // Each read gets its own completion source; the last test shows that completing it
            // stops a waiting read, which then yields null.
            return OB.Network.ReadOBAsync(new MemoryStream(wire), new TaskCompletionSource<object>(), Version);
        }

        [Fact]
        public async Task AddressResponseIsReadBackAsWritten()
        {
            var read = await ReadBack(OB.GetAdressResponse("robot-1", "Kitchen", 1).GetBytesToSend(Version));

            OB.GetAdressResponse(read, out var robotId, out var robotName, out var state);
            Assert.Equal(OBMinor.GET_ADDRESS_RESPONSE, read.header.minor);
            Assert.Equal(("robot-1", "Kitchen", 1u), (robotId, robotName, state));
        }

        [Fact]
        public async Task FrameWithWrongMagicIsRefused()
        {
            var wire = OB.Ping().GetBytesToSend(Version);
            // Flipping every bit of the first byte spoils the frame's magic value.
            wire[0] ^= 0xFF;

            Assert.Null(await ReadBack(wire));
        }

        [Fact]
        public void StringMapWhoseValueRunsPastThePayloadIsRefused()
        {
            var frame = OB.GetAdressResponse("robot-1", "Kitchen", 0);
            // Dropping the last three payload bytes leaves the string map's final value running
            // past the end of the payload.
            frame.payload.payloadData = frame.payload.payloadData.Take(frame.payload.payloadData.Length - 3).ToArray();

            Assert.Null(OB.Network.GetValidatedOB(frame));
        }

        /// <summary>A link that waits for its next frame holds up no other link's reads.</summary>
        [Fact]
        public async Task FrameIsReadWhileAnotherLinkWaitsForItsNext()
        {
            var stopIdle = new TaskCompletionSource<object>();
            var idle = OB.Network.ReadOBAsync(new SilentStream(), stopIdle, Version);
            try
            {
                var read = ReadBack(OB.Ping().GetBytesToSend(Version));

                // The ping has to be read within 5 s while the idle read is still waiting.
                Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000)));
                Assert.NotNull(await read);
            }
            finally
            {
                stopIdle.SetResult(null);
            }
            Assert.Null(await idle);
        }

        private class SilentStream : MemoryStream
        {
            /// <summary>
            /// Its reads never complete, so a link on this stream waits until it is stopped.
            /// </summary>
            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token) => new TaskCompletionSource<int>().Task;
        }
    }
}
