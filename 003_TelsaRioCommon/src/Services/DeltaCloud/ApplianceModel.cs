/*
 * Describes the entries of an appliance list, with each model name mapped to an ApplianceModel
 * value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelsaRio.Common.Services.DeltaCloud
{
    public class ApplianceListItem
    {
        /// <summary>
        /// Filled from the JSON field PncId.
        /// </summary>
        [JsonProperty("PncId")] public string ApplianceID { get; set; }
        public string ApplianceName { get; set; }
        public string ModelName { get; set; }

        /// <summary>
        /// A blank name gives Unknown, a case-insensitive match with DeltaConstants.Himalaya gives
        /// Himalaya, and any other name counts as Robot.
        /// </summary>
        public ApplianceModel ModelType
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelName))
                    return ApplianceModel.Unknown;

                if (ModelName.Equals(DeltaConstants.Himalaya, StringComparison.InvariantCultureIgnoreCase))
                    return ApplianceModel.Himalaya;

                return ApplianceModel.Robot;
            }
        }

    }

    public class ApplianceList : List<ApplianceListItem>
    {

    }
}
