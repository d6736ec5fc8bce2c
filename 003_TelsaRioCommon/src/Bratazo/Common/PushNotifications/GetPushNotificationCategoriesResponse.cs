/*
 * Data shape for a list of push notification categories, each with an id, accept flag, name and
 * description.
 */
using System.Collections.Generic;

namespace Bratazo.Common.PushNotifications
{
    public class GetPushNotificationCategoriesResponse
    {
        public List<Item> Items { get; set; } = new List<Item>();

        public class Item
        {
            public string Id { get; set; }
            public bool Accept { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
        }
    }
}
