/*
 * Talks to the access-control REST service over one shared HttpClient. Each public call builds an
 * HttpRequestMessage and hands it to Send: sign-in is a form POST, and every other call is a GET
 * with an optional bearer token. Send reads the body, turns a non-success status into an ApiError,
 * and otherwise deserializes the JSON into an ApiResponse. ValidateUser sits on top of CheckValid
 * and Authenticate: it reuses a stored token while the server still accepts it and signs in with
 * the card ID otherwise. Failures inside Send come back in the error half of the tuple rather than
 * as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.Models.Api.AccessControl._Base;
using Gem2Go.Contracts.Models.Api.AccessControl.Auth;
using Gem2Go.Contracts.Models.Api.AccessControl.Capacity;
using Gem2Go.Contracts.Models.Api.AccessControl.Card;
using Gem2Go.Contracts.Models.Api.AccessControl.Customer;
using Gem2Go.Contracts.Models.Api.AccessControl.Products;
using Gem2Go.Contracts.Models.Api.AccessControl.Transactions;
using Newtonsoft.Json;

namespace Gem2Go.Api.TalberexMobileApi
{
    /// <summary>
    /// HTTP client of the Talberex REST API at {GEM2GO_SERVER}/talberex/. Calls with a token send it
    /// as bearer; an HTTP error or a failed request comes back as the ApiError of the call.
    /// </summary>
    public class TalberexAccessApi : ITalberexRestApiClient
    {
        /// <summary>Ends a card ID read from the QR code a mobile device shows.</summary>
        public const string MobileQrCode = "M";

        /// <summary>Ends the card ID made from the signed-in user's personal card.</summary>
        public const string PCardCode = "P";

        /// <summary>
        /// Shared by every call of every instance; the bearer token is set per request in Get, so
        /// nothing call-specific lands on the shared client.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        private static string RootUrl
        {
            // Read on every access, so a change to GEM2GO_SERVER applies to the next request; a
            // trailing slash is trimmed first, so a server value with or without one gives the
            // same single slash before the fixed segment.
            get { return (Environment.GetEnvironmentVariable("GEM2GO_SERVER") ?? "").TrimEnd('/') + "/talberex/"; }
        }

        public Task<(ApiResponse<AuthData> response, ApiError error)> Authenticate(int? clientId, string rfId, string deviceId, string deviceName, bool isMobile, bool isPCard)
        {
            // Every field is always sent: nulls become empty strings, a null client id becomes an
            // empty client_id, and the two flags become "1" or "0".
            var form = new Dictionary<string, string>
            {
                { "client_id", clientId?.ToString() ?? "" },
                { "rfid_card_id", rfId ?? "" },
                { "device_id", deviceId ?? "" },
                { "device_name", deviceName ?? "" },
                { "is_mobile", isMobile ? "1" : "0" },
                { "is_pcard", isPCard ? "1" : "0" }
            };
            var request = new HttpRequestMessage(HttpMethod.Post, RootUrl + "auth") { Content = new FormUrlEncodedContent(form) };
            return Send<AuthData>(request);
        }

        public Task<(ApiResponse<object> response, ApiError error)> CheckValid(string authToken, string deviceId)
        {
            // The device id is URL-escaped so that characters such as & or spaces cannot break the
            // query string; a null id is sent as empty.
            return Send<object>(Get(authToken, "auth/check?device_id=" + Uri.EscapeDataString(deviceId ?? "")));
        }

        public Task<(ApiResponse<CardData> response, ApiError error)> GetCardData(string authToken)
        {
            return Send<CardData>(Get(authToken, "card"));
        }

        public Task<(ApiResponse<CapacityData> response, ApiError error)> GetCapacityData(string authToken)
        {
            return Send<CapacityData>(Get(authToken, "capacity"));
        }

        public Task<(ApiResponse<CustomerData> response, ApiError error)> GetCustomerData(string authToken)
        {
            return Send<CustomerData>(Get(authToken, "customer"));
        }

        public Task<(ApiResponse<ProductsData> response, ApiError error)> GetProductsData(string authToken)
        {
            return Send<ProductsData>(Get(authToken, "products"));
        }

        public Task<(ApiResponse<TransactionsData[]> response, ApiError error)> GetTransactionsData(string authToken, string gemeindeProducts, DateTime from, DateTime until, int page)
        {
            // Products are escaped, and both dates are sent as year-month-day with a four-digit
            // year, so their time part is dropped. The page number is appended as given, which
            // leaves paging to the caller; ApiResponse.Pagination.LastPage is where the answer can
            // report the last page.
            string path = "transactions?products=" + Uri.EscapeDataString(gemeindeProducts ?? "") +
                          "&from=" + from.ToString("yyyy-MM-dd") + "&until=" + until.ToString("yyyy-MM-dd") + "&page=" + page;
            return Send<TransactionsData[]>(Get(authToken, path));
        }

        /// <summary>
        /// A stored token that has not expired is checked first; otherwise, or when the check
        /// fails, the card signs in again. A refusal is an AuthError, anything else an ApiError.
        /// </summary>
        public async Task<ValidateUserResult> ValidateUser(TalberexAuthCredentials credentials)
        {
            // The stored token is tried only while its expiration lies ahead of the local clock;
            // an empty or expired token goes straight to a new sign-in.
            if (!string.IsNullOrEmpty(credentials.AuthToken) && credentials.TokenExpiration > DateTime.Now)
            {
                var (check, checkError) = await CheckValid(credentials.AuthToken, credentials.DeviceId);
                // A transport error, an HTTP error or a body Code other than 200 all fall through
                // to signing in again instead of failing. On success the stored token and expiry
                // are handed back unchanged.
                if (checkError == null && check?.Code == 200)
                    return new ValidateUserResult { IsValid = true, AuthToken = credentials.AuthToken, ExpiresIn = credentials.TokenExpiration };
            }

            // With no card ID there is nothing to sign in with. The default result then has
            // IsValid false and both errors null, which keeps it apart from a refusal.
            if (string.IsNullOrEmpty(credentials.RfId))
                return new ValidateUserResult();

            // A device counts as mobile only when there is no client id and the card is not a
            // personal card. For example, client 0 with IsPCard false sends is_mobile 1, while
            // client 0 with IsPCard true sends is_mobile 0 and is_pcard 1. A client id of 0 goes
            // out as an empty client_id.
            bool isMobile = credentials.ClientIdInt == 0 && !credentials.IsPCard;
            var (auth, error) = await Authenticate(credentials.ClientIdInt != 0 ? (int?)credentials.ClientIdInt : null, credentials.RfId, credentials.DeviceId, credentials.DeviceName, isMobile, credentials.IsPCard);
            if (error != null)
            {
                // Statuses 401 and 403 are taken as the server refusing the card; any other
                // status, or Code 0 from an exception caught in Send, is reported as ApiError.
                if (error.Code == 401 || error.Code == 403)
                    return new ValidateUserResult { AuthError = error };
                return new ValidateUserResult { ApiError = error };
            }
            // A success status whose body Code is not 200, or whose Data is missing, also counts
            // as a refusal. It carries the body's code and message, and Code 0 when the body
            // deserialized to nothing.
            if (auth == null || auth.Code != 200 || auth.Data == null)
                return new ValidateUserResult { AuthError = new ApiError { Code = auth?.Code ?? 0, Message = auth?.Message } };

            return new ValidateUserResult { IsValid = true, AuthToken = auth.Data.AccessToken, ExpiresIn = auth.Data.ExpiresIn };
        }

        private static HttpRequestMessage Get(string authToken, string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, RootUrl + path);
            // The Authorization header is left off when the token is empty, so the same helper
            // serves calls that need no sign-in.
            if (!string.IsNullOrEmpty(authToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            return request;
        }

        private static async Task<(ApiResponse<T> response, ApiError error)> Send<T>(HttpRequestMessage request)
        {
            try
            {
                // The request is disposed here, so each request message is good for exactly one
                // send.
                using (request)
                using (HttpResponseMessage answer = await client.SendAsync(request))
                {
                    // The body is read before the status check because error answers may carry a
                    // JSON ApiError as well.
                    string body = await answer.Content.ReadAsStringAsync();
                    if (!answer.IsSuccessStatusCode)
                    {
                        // The HTTP status always overrides any code in the error body, and the
                        // reason phrase is used only when the body gave no message.
                        ApiError error = ReadError(body);
                        error.Code = (int)answer.StatusCode;
                        error.Message = error.Message ?? answer.ReasonPhrase;
                        return (null, error);
                    }
                    // Code is not checked here, so a success status can still carry a body Code
                    // other than 200 for the caller to inspect.
                    return (JsonConvert.DeserializeObject<ApiResponse<T>>(body), null);
                }
            }
            catch (Exception ex)
            {
                // Network failures, timeouts and malformed success JSON all end here with Code 0,
                // the value ApiError uses for a server that was not reached.
                return (null, new ApiError { Message = ex.Message });
            }
        }

        private static ApiError ReadError(string body)
        {
            try
            {
                // An empty or non-JSON error body gives a blank ApiError instead of throwing, so
                // Send can still fill in the status and reason.
                return JsonConvert.DeserializeObject<ApiError>(body) ?? new ApiError();
            }
            catch (JsonException)
            {
                return new ApiError();
            }
        }
    }
}
