/*
 * Error shape with an id, title, message and HTTP status code.
 */
using System;
using System.Net;

namespace Common.Interfaces
{
    public interface IErrorModel
    {
        Guid Id { get; set; }

        string Message { get; set; }

        HttpStatusCode StatusCode { get; set; }

        string Title { get; set; }
    }
}
