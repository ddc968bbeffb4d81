// Stand-in backend: issues and checks the server's own tokens (HS256 JWTs, opaque refresh/renew tokens) and the
// id_tokens of the stand-in sign-in providers. The signing key, the refresh/renew tokens and the accounts given a
// token are kept in a file under the app-data folder, so tokens issued before a restart stay valid after it.
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.IdentityModel.Tokens;

namespace RentaVik.Server
{
    /// <summary>
    /// Issue saves a refresh token and, for a migrated account, reuses a renew token with more than
    /// half of RenewLife left or makes a new one, then records the account id. Refresh, Forget and
    /// Issue each rewrite the whole file through Save. AccessAccount and ReadIdToken share
    /// Validate, which returns null on any failure rather than throwing.
    /// </summary>
    internal sealed class Tokens
    {
        public static readonly TimeSpan AccessLife = TimeSpan.FromHours(24);
        public static readonly TimeSpan RefreshLife = TimeSpan.FromDays(30);
        public static readonly TimeSpan RenewLife = TimeSpan.FromDays(182.5);
        const string Issuer = "rentavik-server";

        static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions { IncludeFields = true };

        readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "rentavik-server", "tokens.json");
        readonly Saved saved;
        readonly SigningCredentials signing;
        /// <summary>
        /// The provider key is made anew at each start and never saved, so an id_token from IdToken
        /// only passes ReadIdToken within the same run, unlike a real provider's key, which
        /// outlives a restart of the backend.
        /// </summary>
        readonly SigningCredentials providerSigning = new SigningCredentials(new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32)), SecurityAlgorithms.HmacSha256);
        readonly JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
        readonly Dictionary<string, (string Id, DateTime Exp)> refresh;
        readonly Dictionary<string, (string Id, DateTime Exp)> renew;

        /// <summary>What is kept across starts.</summary>
        sealed class Saved
        {
            public byte[] Key { get; set; } = RandomNumberGenerator.GetBytes(32);
            public Dictionary<string, (string Id, DateTime Exp)> Refresh { get; set; } = new Dictionary<string, (string, DateTime)>();
            public Dictionary<string, (string Id, DateTime Exp)> Renew { get; set; } = new Dictionary<string, (string, DateTime)>();
            public HashSet<string> Subjects { get; set; } = new HashSet<string>();
        }

        public Tokens()
        {
            saved = File.Exists(file) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(file), FileJson) : new Saved();
            refresh = saved.Refresh;
            renew = saved.Renew;
            signing = new SigningCredentials(new SymmetricSecurityKey(saved.Key), SecurityAlgorithms.HmacSha256);
        }

        /// <summary>Whether a token was ever issued to this account id (a new account must not take it after a restart).</summary>
        public bool Issued(string accountId) => saved.Subjects.Contains(accountId);

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(saved, FileJson));
        }

        /// <summary>The login answer (Token2); renew stays empty for an account not yet migrated.</summary>
        public object Issue(Account a, string keepRefresh = null)
        {
            string r = keepRefresh;
            if (r == null)
            {
                r = Store.Code(24);
                refresh[r] = (a.Id, DateTime.UtcNow + RefreshLife);
            }
            string rn = "";
            if (a.Migrated)
            {
                rn = renew.FirstOrDefault(x => x.Value.Id == a.Id && x.Value.Exp > DateTime.UtcNow + RenewLife / 2).Key;
                if (rn == null)
                {
                    rn = Store.Code(24);
                    renew[rn] = (a.Id, DateTime.UtcNow + RenewLife);
                }
            }
            saved.Subjects.Add(a.Id);
            Save();
            return new { access_token = Access(a), refresh_token = r, renew = rn, expires_in = AccessLife.TotalSeconds };
        }

        string Access(Account a)
        {
            var claims = new[]
            {
                new Claim("sub", a.Id),
                new Claim("email", a.Email ?? ""),
                new Claim("roles", a.Roles ?? ""),
                new Claim("iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64)
            };
            var jwt = new JwtSecurityToken(Issuer, Issuer, claims, DateTime.UtcNow, DateTime.UtcNow + AccessLife, signing);
            return handler.WriteToken(jwt);
        }

        public string AccessAccount(string jwt)
        {
            return Validate(jwt, signing, Issuer)?.FindFirst("sub")?.Value;
        }

        /// <summary>A new refresh token; the old one stays valid until it expires (the app may refresh twice quickly).</summary>
        public string Refresh(string token, out string newToken)
        {
            newToken = null;
            if (token == null || !refresh.TryGetValue(token, out var e) || e.Exp < DateTime.UtcNow)
            {
                return null;
            }
            newToken = Store.Code(24);
            refresh[newToken] = (e.Id, DateTime.UtcNow + RefreshLife);
            Save();
            return e.Id;
        }

        public string RenewAccount(string token)
        {
            return token != null && renew.TryGetValue(token, out var e) && e.Exp > DateTime.UtcNow ? e.Id : null;
        }

        public void Forget(string accountId)
        {
            foreach (var k in refresh.Where(x => x.Value.Id == accountId).Select(x => x.Key).ToList())
            {
                refresh.Remove(k);
            }
            foreach (var k in renew.Where(x => x.Value.Id == accountId).Select(x => x.Key).ToList())
            {
                renew.Remove(k);
            }
            Save();
        }

        /// <summary>An id_token as a stand-in sign-in provider signs it.</summary>
        public string IdToken(string issuer, Identity id, string audience)
        {
            var claims = new[] { new Claim("sub", id.Subject), new Claim("email", id.Email), new Claim("name", id.Name) };
            return handler.WriteToken(new JwtSecurityToken(issuer, audience ?? issuer, claims, DateTime.UtcNow, DateTime.UtcNow.AddHours(1), providerSigning));
        }

        /// <summary>Checks a provider id_token's signature and lifetime, as the backend does with the provider's key.</summary>
        public (string Sub, string Email, string Name)? ReadIdToken(string jwt)
        {
            var p = Validate(jwt, providerSigning, null);
            return p == null ? null : (p.FindFirst("sub")?.Value, p.FindFirst("email")?.Value, p.FindFirst("name")?.Value);
        }

        ClaimsPrincipal Validate(string jwt, SigningCredentials key, string issuer)
        {
            if (string.IsNullOrEmpty(jwt))
            {
                return null;
            }
            var parameters = new TokenValidationParameters
            {
                IssuerSigningKey = key.Key,
                ValidateIssuer = issuer != null,
                ValidIssuer = issuer,
                ValidateAudience = false,
                ValidateLifetime = true
            };
            try
            {
                return handler.ValidateToken(jwt, parameters, out _);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
