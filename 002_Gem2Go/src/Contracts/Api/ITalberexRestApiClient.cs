/*
 * Declares the access-control client contract and the two types that carry sign-in state across
 * it. TalberexAuthCredentials goes into ValidateUser, and ValidateUserResult comes out. In the
 * shown implementation each lower-level call sets at most one half of its tuple: the response when
 * the HTTP status was a success, the error otherwise.
 */
using System;
using System.Threading.Tasks;
using Gem2Go.Contracts.Models.Api.AccessControl._Base;
using Gem2Go.Contracts.Models.Api.AccessControl.Auth;
using Gem2Go.Contracts.Models.Api.AccessControl.Capacity;
using Gem2Go.Contracts.Models.Api.AccessControl.Card;
using Gem2Go.Contracts.Models.Api.AccessControl.Customer;
using Gem2Go.Contracts.Models.Api.AccessControl.Products;
using Gem2Go.Contracts.Models.Api.AccessControl.Transactions;

namespace Gem2Go.Contracts.Api.AccessControl
{
    /// <summary>
    /// The Talberex access-control REST API. Each call answers the response, or the error when the
    /// call failed.
    /// </summary>
    public interface ITalberexRestApiClient
    {
        /// <summary>
        /// isMobile and isPCard travel as separate flags; ValidateUser derives isMobile from the
        /// client id and IsPCard, so it never sends both as true.
        /// </summary>
        Task<(ApiResponse<AuthData> response, ApiError error)> Authenticate(int? clientId, string rfId, string deviceId, string deviceName, bool isMobile, bool isPCard);
        Task<(ApiResponse<object> response, ApiError error)> CheckValid(string authToken, string deviceId);
        Task<ValidateUserResult> ValidateUser(TalberexAuthCredentials credentials);
        Task<(ApiResponse<CardData> response, ApiError error)> GetCardData(string authToken);
        Task<(ApiResponse<CapacityData> response, ApiError error)> GetCapacityData(string authToken);
        Task<(ApiResponse<CustomerData> response, ApiError error)> GetCustomerData(string authToken);
        Task<(ApiResponse<ProductsData> response, ApiError error)> GetProductsData(string authToken);
        Task<(ApiResponse<TransactionsData[]> response, ApiError error)> GetTransactionsData(string authToken, string gemeindeProducts, DateTime from, DateTime until, int page);
    }

    /// <summary>
    /// The access-card credentials stored for a municipality.
    /// </summary>
    public class TalberexAuthCredentials
    {
        /// <summary>
        /// Values are fixed once built. A ClientIdInt of 0 means no client id, and an empty
        /// AuthToken or a past TokenExpiration makes ValidateUser sign in afresh with RfId.
        /// </summary>
        public TalberexAuthCredentials(int clientIdInt, string rfId, string deviceId, string deviceName, string authToken, DateTime tokenExpiration, bool isPCard)
        {
            ClientIdInt = clientIdInt;
            RfId = rfId;
            DeviceId = deviceId;
            DeviceName = deviceName;
            AuthToken = authToken;
            TokenExpiration = tokenExpiration;
            IsPCard = isPCard;
        }

        public int ClientIdInt { get; }
        public string RfId { get; }
        public string DeviceId { get; }
        public string DeviceName { get; }
        public string AuthToken { get; }
        public DateTime TokenExpiration { get; }
        public bool IsPCard { get; }
    }

    /// <summary>
    /// On success IsValid is set together with AuthToken and ExpiresIn. Otherwise AuthError marks a
    /// refusal and ApiError any other failure; neither is set when no card ID was stored.
    /// </summary>
    public class ValidateUserResult
    {
        public bool IsValid { get; set; }
        public string AuthToken { get; set; }
        /// <summary>
        /// An expiry instant rather than a length of time, taken either from the stored
        /// TokenExpiration or from AuthData.ExpiresIn.
        /// </summary>
        public DateTimeOffset ExpiresIn { get; set; }
        public ApiError ApiError { get; set; }
        public ApiError AuthError { get; set; }
    }
}
