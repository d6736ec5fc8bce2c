/*
 * Keeps a list of objects under one storage key as a JSON array. Nothing is cached: All and Add
 * each reload and parse the stored string, and Add rewrites the whole list only for a new item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelsaRio.Common.Common {
    public class ArrayDiskVar<T>
        where T : class {
        private string key;


        public ArrayDiskVar(string key) {
            this.key = key;
        }

        /// <summary>
        /// A key that was never written gives null and so an empty list; stored JSON that
        /// deserializes to null also ends up as an empty list.
        /// </summary>
        private List<T> GetData() {
            var stored = PlatformSpecific.Instance.StorageStringForKey(this.key);
            if (stored == null) {
                return new List<T>();
            }
            return JsonConvert.DeserializeObject<List<T>>(stored, new JsonSerializerSettings {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateParseHandling = DateParseHandling.None,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                Converters = {
                    new IsoDateTimeConverter {
                        Culture = CultureInfo.InvariantCulture,
                    },
                },
            }) ?? new List<T>();
        }

        public T[] All { get => GetData().ToArray(); }

        public void Add(T value) {
            var data = GetData();
            // Duplicates are judged by T's Equals against the items just read; on a match nothing
            // is written.
            if (!data.Contains(value)) {
                data.Add(value);

                // Same settings as GetData, so dates are written in the ISO, UTC,
                // invariant-culture form that reading expects.
                var serialized = JsonConvert.SerializeObject(
                    data,
                    new JsonSerializerSettings {
                        DateFormatHandling = DateFormatHandling.IsoDateFormat,
                        DateParseHandling = DateParseHandling.None,
                        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                        Converters = {
                            new IsoDateTimeConverter {
                                Culture = CultureInfo.InvariantCulture,
                            },
                        },
                    });
                PlatformSpecific.Instance.StorageSetString(serialized, this.key);
            }
        }
    }
}
