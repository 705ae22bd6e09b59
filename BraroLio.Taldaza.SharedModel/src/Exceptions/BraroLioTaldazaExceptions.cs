/*
 * Declares the exception types raised while reading Taldaza files, each deriving from
 * AlsalioException, which is a plain Exception carrying a message. A caller can catch
 * AlsalioException to handle any of them in one place.
 */
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Exceptions
{
    public class BraroLioTaldazaFileContentError : AlsalioException
    {
        public BraroLioTaldazaFileContentError(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Prefixes the message with the enum member names of both arguments: members A and B with
        /// msg "bad" give "A-B bad".
        /// </summary>
        public BraroLioTaldazaFileContentError(eTaldazaTransactionType transaction, eTaldazaRecordType recordType, string msg) : base($"{transaction}-{recordType} {msg}")
        {
        }
    }

    public class BraroLioTaldazaProcessorException : AlsalioException
    {
        public BraroLioTaldazaProcessorException(string msg) : base(msg)
        {
        }
    }

    public class BraroLioTaldazaInvalidOperation : AlsalioException
    {
        public BraroLioTaldazaInvalidOperation(string msg) : base(msg)
        {
        }
    }

    public class BraroLioTaldazaFileOperationFailed : AlsalioException
    {
        public BraroLioTaldazaFileOperationFailed(string msg) : base(msg)
        {
        }
    }

    public class BraroLioTaldazaInvalidRetailerException : AlsalioException
    {
        public BraroLioTaldazaInvalidRetailerException(string msg) : base(msg)
        {
        }
    }

    public class BraroLioTaldazaNotImplementedException : AlsalioException
    {
        public BraroLioTaldazaNotImplementedException(string msg) : base(msg)
        {
        }
    }

    public class AlsalioException : Exception
    {
        public AlsalioException(string msg) : base(msg)
        {
        }
    }
}
