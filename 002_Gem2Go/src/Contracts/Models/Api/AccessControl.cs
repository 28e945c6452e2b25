/*
 * Data shapes for the access-control service, one namespace per endpoint, filled by
 * Newtonsoft.Json from the Data part of ApiResponse. Most are plain property bags. CapacityFacade
 * and TransactionsData.StatusColor turn raw values into the text and colours that screens bind to.
 * Properties marked JsonIgnore are never read from the body and are left for code to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Gem2Go.Contracts.Models.Api.AccessControl.Auth
{
    public class AuthData
    {
        public string AccessToken { get; set; }
        /// <summary>
        /// The point in time at which the token stops working; ValidateUser copies it into
        /// ValidateUserResult.ExpiresIn.
        /// </summary>
        public DateTimeOffset ExpiresIn { get; set; }
    }
}

namespace Gem2Go.Contracts.Models.Api.AccessControl.Card
{
    public class CardData
    {
        public string CardHashed { get; set; }
        public string CardNumber { get; set; }
        public string Info { get; set; }
        public string ValidFrom { get; set; }
        public string ValidUntil { get; set; }
    }
}

namespace Gem2Go.Contracts.Models.Api.AccessControl.Capacity
{
    public class CapacityData
    {
        public List<CapacityItem> Capacity { get; set; }
    }

    /// <summary>
    /// One site with its places, the places taken and its opening hours.
    /// </summary>
    public class CapacityItem
    {
        public string Location { get; set; }
        public int MaxCapacity { get; set; }
        public int CurrentCapacity { get; set; }
        public bool IsOpen { get; set; }
        public Times Times { get; set; }
    }

    public class Times
    {
        /// <summary>
        /// Each day holds the opening-hour strings as the server sends them; a day missing from the
        /// body stays null.
        /// </summary>
        public List<string> Montag { get; set; }
        public List<string> Dienstag { get; set; }
        public List<string> Mittwoch { get; set; }
        public List<string> Donnerstag { get; set; }
        public List<string> Freitag { get; set; }
        public List<string> Samstag { get; set; }
        public List<string> Sonntag { get; set; }
    }

    /// <summary>
    /// What the dashboard shows of a site: free places, open or closed, and how full it is.
    /// </summary>
    public class CapacityFacade
    {
        public CapacityFacade(CapacityItem capacity)
        {
            Capacity = capacity;
        }

        public CapacityItem Capacity { get; }

        public int Free
        {
            // Clamped at zero, so an over-full site shows no free places rather than a negative
            // count; for example, max 50 and current 55 gives 0.
            get { return Math.Max(0, Capacity.MaxCapacity - Capacity.CurrentCapacity); }
        }

        public string OpenText
        {
            get { return Capacity.IsOpen ? "geöffnet" : "geschlossen"; }
        }

        public Color OpenColor
        {
            get { return Capacity.IsOpen ? Color.Green : Color.Crimson; }
        }

        public double CapacityValue
        {
            // The share of places taken, from 0 to 1. A site with no places reports 0 instead of
            // dividing by zero, and an over-full site is capped at 1; for example, 30 of 40 gives
            // 0.75.
            get { return Capacity.MaxCapacity > 0 ? Math.Min(1d, (double)Capacity.CurrentCapacity / Capacity.MaxCapacity) : 0d; }
        }

        public string CapacityText
        {
            // P0 formats with the current culture and no decimals, so 0.75 is shown as a whole
            // percentage of 75.
            get { return $"{CapacityValue:P0}"; }
        }

        public Color CapacityColor
        {
            // Below half full is green, below 80 percent is orange, and 80 percent or more is
            // crimson; 0.75 is orange, and a site with no places (value 0) is green.
            get { return CapacityValue < 0.5 ? Color.Green : CapacityValue < 0.8 ? Color.Orange : Color.Crimson; }
        }
    }
}

namespace Gem2Go.Contracts.Models.Api.AccessControl.Customer
{
    public class CustomerData
    {
        public Customer Customer { get; set; }
    }

    public class Customer
    {
        public string AddressWithNumber { get; set; }
        public string AddressZipString { get; set; }
        public string AddressCity { get; set; }
        public string AddressCountry { get; set; }
        public string Community { get; set; }
        public IEnumerable<Credit> Credit { get; set; }
    }

    public class Credit
    {
        public string Products { get; set; }
        public string ValueWithUnit { get; set; }

        [JsonIgnore]
        public IEnumerable<ProduktToken> ProductTokens { get; set; }
    }

    public class ProduktToken
    {
        public ProduktToken(string token)
        {
            // The token must not be null, since Trim is called on it directly; surrounding spaces
            // never survive construction.
            Token = token.Trim();
        }

        public string Token { get; }
    }
}

namespace Gem2Go.Contracts.Models.Api.AccessControl.Products
{
    public class ProductsData
    {
        public IEnumerable<Product> Products { get; set; }
    }

    public class Product
    {
        public string Name { get; set; }
        public string Unit { get; set; }
        public string PriceUnit { get; set; }
        public string PriceBusinessUnit { get; set; }
    }
}

namespace Gem2Go.Contracts.Models.Api.AccessControl.Transactions
{
    public class TransactionsData
    {
        public long Id { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The body's statusColor key is read into this string; StatusColor below converts it.
        /// </summary>
        [JsonProperty("statusColor")]
        public string StatusColorHex { get; set; }
        public DateTime DateTime { get; set; }
        public string ProductName { get; set; }
        public string QuantityWithUnit { get; set; }
        public string PriceUnit { get; set; }
        public string PriceTotalUnit { get; set; }
        public string CommunityName { get; set; }
        public string CardNumber { get; set; }
        public RecyclingHof Terminal { get; set; }

        [JsonIgnore]
        public Color StatusColor
        {
            // An empty or missing hex gives Color.Default, so the view keeps its own colour;
            // otherwise Color.FromHex parses the string.
            get { return string.IsNullOrEmpty(StatusColorHex) ? Color.Default : Color.FromHex(StatusColorHex); }
        }
    }

    public class RecyclingHof
    {
        public string Name { get; set; }
    }
}
