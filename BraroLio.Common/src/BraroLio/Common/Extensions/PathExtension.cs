/*
 * Appends a hyphen and a 32-hex-digit GUID to a path's file name, before the extension, and drops
 * any directory. For example, "a/report.pdf" becomes "report-<guid>.pdf".
 */
using System;
using System.IO;

namespace BraroLio.Common.Extensions
{
    public static class PathExtension
    {
        public static string ToUnique(this string path)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(path);
            var fileName = Path.GetFileNameWithoutExtension(path);
            var ext = Path.GetExtension(path);

            return $"{fileName}-{Guid.NewGuid():N}{ext}";
        }

    }
}
