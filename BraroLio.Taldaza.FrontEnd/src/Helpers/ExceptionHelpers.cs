using System;
using BraroLio.Taldaza.SharedModel.Exceptions;
using AlsalioException = BraroLio.Taldaza.SharedModel.Exceptions.AlsalioException;
using Common.Exceptions.Base;

namespace BraroLio.Taldaza.FrontEnd.Helpers;

/// <summary>
/// Exception helper
/// </summary>
public static class ExceptionHelpers
{
    /// <summary>
    /// Gets the exception message.
    /// </summary>
    /// <param name="e">The exception</param>
    /// <returns>The exception message</returns>
    /// The method checks if the exception is a alsalio exception or a velrania portal exception
    public static string GetExceptionMessage(this Exception e)
    {
        // Only messages from these two exception types reach the user; any other exception's text
        // is replaced by the generic message so internal details stay off the page.
        if (e is AlsalioException or VelraniaPortalException)
        {
            return e.Message;
        }

        return "An error occurred while loading the data. Please try again later.";
    }
}
