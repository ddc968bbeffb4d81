// Stand-in backend: issues and checks the server's own tokens (HS256 JWTs signed with a key made at
// start, opaque refresh/renew tokens) and the id_tokens of the stand-in sign-in providers.
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace RentaVik.Server
{
    internal sealed class Tokens
    {
        public static readonly TimeSpan AccessLife = TimeSpan.FromHours(24);
        public static readonly TimeSpan RefreshLife = TimeSpan.FromDays(30);
        public static readonly TimeSpan RenewLife = TimeSpan.FromDays(182.5);
        const string Issuer = "rentavik-server";

        readonly SigningCredentials signing = new SigningCredentials(new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32)), SecurityAlgorithms.HmacSha256);
        readonly SigningCredentials providerSigning = new SigningCredentials(new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32)), SecurityAlgorithms.HmacSha256);
        readonly JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
        readonly Dictionary<string, (string Id, DateTime Exp)> refresh = new Dictionary<string, (string, DateTime)>();
        readonly Dictionary<string, (string Id, DateTime Exp)> renew = new Dictionary<string, (string, DateTime)>();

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
