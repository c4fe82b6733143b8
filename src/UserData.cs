/*
 * Classes mirroring the auth service's login response, filled by Newtonsoft.Json through the
 * JsonProperty key names. LoginManager deserializes a UserData, reads User.AgentId and keeps the
 * User in GameManager. The tree runs from UserData to User, its Wallets, each wallet's Currency
 * and that currency's Country list, and from Tokens to the access and refresh Token. Keys missing
 * from the JSON leave defaults such as null, false, 0 or DateTime.MinValue, and extra keys are
 * ignored by default.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

public class UserData
{
    [JsonProperty("user")]
    public User User { get; set; }

    [JsonProperty("tokens")]
    public Tokens Tokens { get; set; }
}

public class User
{
    [JsonProperty("wallets")]
    public List<Wallet> Wallets { get; set; }

    [JsonProperty("role")]
    public string Role { get; set; }

    [JsonProperty("isEmailVerified")]
    public bool IsEmailVerified { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("mobile")]
    public string Mobile { get; set; }

    [JsonProperty("agentId")]
    public string AgentId { get; set; }

    [JsonProperty("superAgentId")]
    public string SuperAgentId { get; set; }

    /// <summary>
    /// The JSON key is all lowercase, unlike the camel-case keys around it.
    /// </summary>
    [JsonProperty("lastlogin")]
    public DateTime LastLogin { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}

public class Wallet
{
    [JsonProperty("balance")]
    public long Balance { get; set; }

    [JsonProperty("primaryWallet")]
    public bool PrimaryWallet { get; set; }

    /// <summary>
    /// The "currencyId" key is mapped to a full Currency object. A plain string value there cannot
    /// be converted and fails deserialization.
    /// </summary>
    [JsonProperty("currencyId")]
    public Currency Currency { get; set; }

    [JsonProperty("userId")]
    public string UserId { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}

public class Currency
{
    [JsonProperty("decimals")]
    public int Decimals { get; set; }

    [JsonProperty("exchangeRate")]
    public float ExchangeRate { get; set; }

    [JsonProperty("updateType")]
    public string UpdateType { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("countryId")]
    public string CountryId { get; set; }

    /// <summary>
    /// The JSON value is an array of countries.
    /// </summary>
    [JsonProperty("country")]
    public List<Country> Country { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}

public class Country
{
    /// <summary>
    /// This key is "_id", while the other classes use "id".
    /// </summary>
    [JsonProperty("_id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("currencyCode")]
    public string CurrencyCode { get; set; }

    [JsonProperty("currencySymbol")]
    public string CurrencySymbol { get; set; }
}

public class Tokens
{
    [JsonProperty("access")]
    public Token Access { get; set; }

    [JsonProperty("refresh")]
    public Token Refresh { get; set; }
}

public class Token
{
    /// <summary>
    /// The token string travels under the JSON key "token".
    /// </summary>
    [JsonProperty("token")]
    public string TokenValue { get; set; }

    [JsonProperty("expires")]
    public DateTime Expires { get; set; }
}
