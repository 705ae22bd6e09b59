/*
 * Query helpers that count or list an IQueryable with or without EF async support, parse
 * "#<number>" references, sanitise directory names and test sequences for emptiness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class Extensions
{
    public static async Task<int> GetCountAsync<T>(this IQueryable<T> query)
    {
        int totalRecords;
        // Only a query that is an async enumerable of PortalFileItemDto goes through EF's
        // CountAsync; every other query is counted synchronously, so sources without an async
        // provider still work.
        if (query is IAsyncEnumerable<PortalFileItemDto>)
        {
            totalRecords = await query.CountAsync();
        }
        else
        {
            totalRecords = query.Count();
        }

        return totalRecords;
    }
    
    public static async Task<List<T>> GetListAsync<T>(this IQueryable<T> query)
    {
        List<T> result;
        // Same test as in GetCountAsync; any other query is enumerated synchronously into a new
        // list.
        if (query is IAsyncEnumerable<PortalFileItemDto>)
        {
            result = await query.ToListAsync();
        }
        else
        {
            result = new List<T>();
            result.AddRange(query);
        }

        return result;
    }
    
    public static bool IsIntegerRef(this string name)
    {
        // Examples: "#12" and "#-3" pass because int.TryParse accepts a sign, while "#" and "12"
        // fail.
        return name.Length > 1 && name.StartsWith('#') && int.TryParse(name[1..], out _);
    }

    /// <exception cref="InvalidDataException"></exception>
    public static int GetIntegerRef(this string name)
    {
        return name.Length > 1 && name.StartsWith('#') && int.TryParse(name[1..], out var result)
            ? result
            : throw new InvalidDataException(name + " is not a valid integer reference");
    }
    
    public static string CleanSubdirectoryName(this string subdirectoryName)
    {
        const string pattern = @"[^a-zA-Z0-9_\-\s]";

        if (string.IsNullOrWhiteSpace(subdirectoryName))
        {
            return "invalid";
        }

        // Lowercases, then removes everything but ASCII letters, digits, underscore, hyphen and
        // whitespace, so "My Docs!" becomes "my docs" and "!!!" falls back to "invalid".
        var cleaned = Regex.Replace(subdirectoryName.ToLowerInvariant(), pattern, "");
        if (string.IsNullOrWhiteSpace(cleaned))
        {
            return "invalid";
        }

        return cleaned;
    }

    /// <summary>
    /// True when the sequence (or string) is null or holds no element.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T>? source) => source == null || !source.Any();
}
