/*
 * Lists the appliance models the cloud code distinguishes, with Unknown as the default 0, and
 * keeps a string code constant in DeltaConstants for each named model.
 */
using System.Net.Http;
using TelsaRio.Common.Services.Delta.Messages;
using Newtonsoft.Json;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Common.Services.DeltaCloud
{
    public enum ApplianceModel
    {
        Unknown,
        Himalaya,
        Robot
    }

    public static class DeltaConstants
    {
        public const string Himalaya = "PUREA9";
        public const string Robot = "PUREi9";
    }
}
