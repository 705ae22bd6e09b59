/*
 * Defines the exceptions thrown by the common library. Most derive from VelraniaPortalException,
 * implement ICustomException and report IsPublic as true. AlsalioClientDataException and
 * AlsalioConfigurationException derive straight from Exception and do neither. Constructors that
 * take no context pass a new ExceptionContext. The exception is the validation and invalid-tenant
 * types, whose context defaults to null.
 */
using System;
using Common.Exceptions.Base;
using Common.Interface;
using Common.Models;
using Microsoft.AspNetCore.Http;

namespace BraroLio.Common.Exceptions;

public class AlsalioApiException(string? message = null) : VelraniaPortalException(new ExceptionContext(), message), ICustomException
{
    /// <summary>
    /// Defaults to a model built from the message, or from "Error" when no message is given. The
    /// ErrorModel constructor replaces this default.
    /// </summary>
    public ErrorModel ErrorModel { get; } = new(message ?? "Error");

    public AlsalioApiException(ErrorModel errorModel)
        : this(errorModel.Message)
    {
        ErrorModel = errorModel;

        // Copies Title, Id and StatusCode into Exception.Data under those property names, so code
        // that reads Data sees them without touching ErrorModel.
        Data.Add(nameof(errorModel.Title), errorModel.Title);

        Data.Add(nameof(errorModel.Id), errorModel.Id);

        Data.Add(nameof(errorModel.StatusCode), errorModel.StatusCode);
    }

    public bool IsPublic { get; } = true;

   
}

public class AlsalioAsyncServiceException(IExceptionContext exceptionContext, string message = null)
    : VelraniaPortalException(exceptionContext, message), ICustomException
{
    public AlsalioAsyncServiceException(string message)
        : this(new ExceptionContext(),message)
    {
        
    }
    public bool IsPublic => true;
}

public class AlsalioClientDataException(string message) : Exception(message);

public class AlsalioConfigurationException : Exception
{
    public AlsalioConfigurationException(string msg) :
        base(msg)
    {
    }
}

/// <summary>
/// Uses the base overload that takes the message first and the context second. A null message
/// becomes "Bad Request".
/// </summary>
public class AlsalioDtoValidationException(string message, IExceptionContext exceptionContext = null)
    : VelraniaPortalException(message ?? "Bad Request", exceptionContext), ICustomException
{
    public bool IsPublic { get; } = true;
}

public class AlsalioForbiddenException : VelraniaPortalException, ICustomException
{
    public AlsalioForbiddenException(string message = null)
        : base(new ExceptionContext(), message)
    {
    }
    public bool IsPublic { get; } = true;
}

public class AlsalioInvalidTenantException(string reference, IExceptionContext exceptionContext = null)
    : VelraniaPortalException("Invalid tenant " + reference, exceptionContext), ICustomException
{
    public bool IsPublic { get; } = true;
}

public class AlsalioNotFoundException : VelraniaPortalException, ICustomException
{
    public AlsalioNotFoundException(string message)
        : base(new ExceptionContext(), message)
    {
        
    }

    /// <summary>
    /// Implemented explicitly, so IsPublic can only be reached through an ICustomException
    /// reference.
    /// </summary>
    bool ICustomException.IsPublic => true;
}
