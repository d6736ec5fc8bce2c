/*
 * Wraps a list of cleaned-area items and derives paging markers from it. Next is the Id of the
 * last item and Previous the Id of the first. Both are null when Items is null or empty.
 */
using Bratazo.Common.CleaningSessions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bratazo.Common.Api.CleanedArea
{
    public class CleanedAreaResponse
    {
        public CleanedAreaResponse()
        {
        }

        public CleanedAreaResponse(List<Item> items)
        {
            Items = items;
        }

        public List<Item> Items { set; get; }

        /// <summary>
        /// With items A, B and C this gives C's Id. A null last item also gives null.
        /// </summary>
        public string Next => Items?.LastOrDefault()?.Id;

        public string Previous => Items?.FirstOrDefault()?.Id;

        public class Item
        {
            public string Id { set; get; }
            public int SessionId { set; get; }
            public DateTime TimeStamp { set; get; }
            public int Year => TimeStamp.Year;
            public int Month => TimeStamp.Month;
            public double CleanedArea { set; get; }
            public double TotalLifetimeCleanedArea { set; get; }
            public CleaningSession CleaningSession { set; get; }
        }
    }
}
