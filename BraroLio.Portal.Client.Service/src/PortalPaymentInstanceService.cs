/*
 * Addresses one payment of an org by a payment number and reads its data with a GET on
 * api/org/{org}/Payment/{number}. The number comes either as a string, used as it is, or as a
 * positive int turned into text.
 */
using System;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface;
using Common.Interfaces;
using Common.Exceptions;
using Common.Models;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalPaymentInstanceService : IPaymentInstance
    {
        private readonly string _orgCode;
        /// <summary>
        /// Holds the path segment for the payment, and it is assigned only in the two constructors.
        /// </summary>
        private string _paymentNumber;
        private IHttpClientService _httpClient;

        public PortalPaymentInstanceService(
            IHttpClientService httpClient,
            string orgCode,
            string name
            )
        {
            _httpClient = httpClient;
            _orgCode = orgCode;
            _paymentNumber = name;
        }

        public PortalPaymentInstanceService(
            IHttpClientService httpClient,
            string orgCode,
            int id
            )
        {
            _httpClient = httpClient;
            _orgCode = orgCode;

            // Ids of zero or below are rejected before the number is stored: an id of 42 becomes
            // "42", while 0 or -3 throws.
            if (id <= 0) 
                throw new AlsalioInvalidReferenceException($"Invalid payment id : {id}", null);
            _paymentNumber = id.ToString();
        }

        

        public IInvoice Invoices => throw new NotImplementedException();
        public IPayment Payments => throw new NotImplementedException();
        public ITransaction Transactions => throw new NotImplementedException();

        public async Task<PaymentDataDto> DataAsync()
        {
            var url = InstanceUrl(_paymentNumber);
            return await _httpClient.GetAsync<PaymentDataDto>(url);
        }

        public Task DeleteAsync()
        {
            throw new NotImplementedException();
        }

        public Task<PaymentDataDto> UpdateAsync(PaymentUpdateDto item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the one URL that DataAsync uses; with org code ORG and number 42 it yields
        /// api/org/ORG/Payment/42.
        /// </summary>
        private string InstanceUrl(string paymentNumber)
        {
            return $"api/org/{_orgCode}/Payment/{paymentNumber}";
        }
    }
}
