/*
 * Formats release notes as "Category: Description" lines joined by newlines. Notes are sorted by
 * category id ascending, then by version descending.
 */
using Bratazo.Common.Api;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelsaRio.Common.Common.Model
{
    public static class FirmwareUpgradeExtensions
    {
        public static string ToDisplayString(this ReleaseNote releaseNote)
        {
            return releaseNote.Category + ": " + releaseNote.Description;
        }

        public static string ToDisplayString(this List<ReleaseNote> releaseNotes)
        {
            // An empty list yields an empty string.
            return string.Join("\n",
                                releaseNotes.OrderBy(rn=>rn.CategoryId).ThenByDescending(rn=>rn.Version).Select(rn =>ToDisplayString(rn)));
        }
    }
}
