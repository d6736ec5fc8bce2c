// Stand-in of the maker's cloud (a server that commands other machines): the push notification
// routes. A signed-in account registers a device's handle (its push token); each handle keeps its
// choice of the categories the stand-in offers (`--push-category ID:NAME:DESCRIPTION`), all
// accepted until the app says otherwise. Nothing is sent to a device: the phone's `push` command
// plays the part of a delivered message.
using System.Collections.Generic;
using System.Linq;
using Bratazo.Common.PushNotifications;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandIn.Cloud
{
    public static class Push
    {
        private static readonly Dictionary<string, Dictionary<string, bool>> choices = new Dictionary<string, Dictionary<string, bool>>();

        public static void Map(WebApplication app, Accounts accounts, IList<string[]> categories)
        {
            app.MapPost("/api/v1/PushNotifications/Register", async context =>
            {
                var body = await Program.Body(context);
                var account = accounts.SignIn(Program.S(body, "email"), Program.S(body, "password"));
                if (account == null || string.IsNullOrEmpty(Program.S(body, "token")))
                {
                    Program.Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                Choices(Program.S(body, "token"));
            });

            app.MapPost("/api/v1/PushNotifications/Unregister", (HttpContext context) =>
            {
                lock (choices)
                {
                    choices.Remove(context.Request.Query["handle"]);
                }
            });

            app.MapPost("/api/v1/PushNotifications/GetCategories", async context =>
            {
                var chosen = Choices(context.Request.Query["handle"]);
                GetPushNotificationCategoriesResponse response;
                lock (choices)
                {
                    response = new GetPushNotificationCategoriesResponse
                    {
                        Items = categories.Select(c => new GetPushNotificationCategoriesResponse.Item
                        {
                            Id = c[0],
                            Name = c[1],
                            Description = c.Length > 2 ? string.Join(":", c.Skip(2)) : null,
                            Accept = !chosen.TryGetValue(c[0], out var accept) || accept,
                        }).ToList(),
                    };
                }
                await Program.Json(context, response);
            });

            app.MapPost("/api/v1/PushNotifications/SetCategories", async context =>
            {
                var request = (await Program.Body(context)).ToObject<SetPushNotificationCategoriesRequest>();
                var chosen = Choices(context.Request.Query["handle"]);
                lock (choices)
                {
                    foreach (var item in request.Items.Where(i => categories.Any(c => c[0] == i.Id)))
                    {
                        chosen[item.Id] = item.Accept;
                    }
                }
            });
        }

        private static Dictionary<string, bool> Choices(string handle)
        {
            lock (choices)
            {
                if (!choices.TryGetValue(handle ?? "", out var chosen))
                {
                    choices[handle ?? ""] = chosen = new Dictionary<string, bool>();
                }
                return chosen;
            }
        }
    }
}
