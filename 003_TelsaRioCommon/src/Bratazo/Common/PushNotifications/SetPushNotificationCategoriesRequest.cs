/*
 * Request body pairing each push notification category id with its accept flag; Items starts as an
 * empty list.
 */
using System.Collections.Generic;

namespace Bratazo.Common.PushNotifications
{
    public class SetPushNotificationCategoriesRequest
    {
        public List<Item> Items { get; set; } = new List<Item>();
        
        public class Item
        {
            public string Id { get; set; }
            public bool Accept { get; set; }
        }
    }
}
