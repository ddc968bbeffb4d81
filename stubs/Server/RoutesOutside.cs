// Stand-ins for the outside services the app calls: the firmware hosts, the three sign-in providers
// (plain sign-in pages that redirect at once, no real account) and the activity-sharing service.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace RentaVik.Server
{
    internal static class RoutesOutside
    {
        public static void Map(WebApplication app, Store s)
        {
            // V1: the newest release of the version's family, as a JSON string.
            app.MapGet("/v2/firmware/check/{ver}", (string ver) =>
            {
                lock (s)
                {
                    var latest = s.Firmware.Where(f => f.Channel == "release" && f.Family != "" && ver.StartsWith(f.Family))
                        .Select(f => f.Version).OrderBy(v => v, StringComparer.Ordinal).LastOrDefault();
                    if (latest == null)
                    {
                        return Web.Error(404, "Unknown firmware");
                    }
                    return Results.Json(string.CompareOrdinal(latest, ver) > 0 ? latest : ver);
                }
            });

            // V2: the change log of a version, as plain text.
            app.MapGet("/v2/firmware/changelog/{ver}", (string ver) =>
            {
                lock (s)
                {
                    var f = s.Firmware.FirstOrDefault(x => x.Version == ver);
                    return f == null ? Web.Error(404, "Unknown firmware") : Results.Text(f.Changelog, "text/plain");
                }
            });

            // Firmware downloads: releases without auth, any channel for testers.
            app.MapGet("/v2/firmware/download/{file}", (string file) =>
            {
                lock (s)
                {
                    var f = s.Firmware.FirstOrDefault(x => x.Channel == "release" && x.Version + ".zip" == file);
                    return f == null ? Results.NotFound() : Results.Bytes(f.Zip, "application/zip", file);
                }
            });
            app.MapGet("/firmware/rentavik/{ver}", (HttpContext ctx, string ver) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!a.HasRole("Tester"))
                    {
                        return Web.Error(403, "Testers only");
                    }
                    var f = s.Firmware.FirstOrDefault(x => x.Version == ver);
                    return f == null ? Results.NotFound() : Results.Bytes(f.Zip, "application/zip", ver + ".zip");
                }
            });

            // Sign-in provider stand-ins. The identity is the login_hint e-mail, else the seeded one.
            app.MapGet("/o/oauth2/v2/auth", (HttpContext ctx, string redirect_uri, string login_hint, string state) =>
            {
                lock (s)
                {
                    var id = Pick(s, "google", login_hint);
                    if (id == null || string.IsNullOrEmpty(redirect_uri))
                    {
                        return Web.Error(400, "invalid_request");
                    }
                    var code = Store.Code(12);
                    s.ProviderCodes[code] = (id, redirect_uri);
                    // client_id is never read here, unlike a real OAuth 2.0 provider, which
                    // rejects an unknown client.
                    return Results.Redirect(Join(redirect_uri, '?', $"code={code}&scope={Uri.EscapeDataString("profile email")}" + (state == null ? "" : "&state=" + Uri.EscapeDataString(state))));
                }
            });
            app.MapPost("/oauth2/v4/token", async (HttpContext ctx) =>
            {
                var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
                lock (s)
                {
                    // Only the authorization_code grant is taken and no client secret is checked,
                    // unlike the real token endpoint, which also takes refresh_token grants and
                    // requires client authentication; the refresh_token returned below is never
                    // stored, so it cannot be redeemed.
                    if (form == null || form["grant_type"].ToString() != "authorization_code" || !s.ProviderCodes.TryGetValue(form["code"].ToString(), out var entry)
                        || entry.Id.Provider != "google" || entry.Redirect != form["redirect_uri"].ToString())
                    {
                        return Web.Error(400, "invalid_grant");
                    }
                    s.ProviderCodes.Remove(form["code"].ToString());
                    var access = Store.Code(20);
                    s.ProviderAccess[access] = entry.Id;
                    return Results.Json(new
                    {
                        access_token = access,
                        expires_in = 3599,
                        refresh_token = Store.Code(20),
                        scope = "profile email",
                        token_type = "Bearer",
                        id_token = s.Tokens.IdToken(Origin(ctx), entry.Id, form["client_id"].ToString())
                    });
                }
            });
            app.MapGet("/dialog/oauth", (HttpContext ctx, string redirect_uri, string login_hint) =>
            {
                lock (s)
                {
                    var id = Pick(s, "facebook", login_hint);
                    if (id == null || string.IsNullOrEmpty(redirect_uri))
                    {
                        return Web.Error(400, "invalid_request");
                    }
                    var access = Store.Code(20);
                    s.ProviderAccess[access] = id;
                    long until = DateTimeOffset.UtcNow.AddDays(90).ToUnixTimeSeconds();
                    // The incoming state is dropped and client_id is ignored, unlike a real OAuth
                    // 2.0 provider, which echoes state back and rejects an unknown client.
                    return Results.Redirect($"{redirect_uri}#access_token={access}&data_access_expiration_time={until}&expires_in=5183944");
                }
            });
            app.MapGet("/apple/authorize", (HttpContext ctx, string redirect_uri, string login_hint) =>
            {
                lock (s)
                {
                    var id = Pick(s, "apple", login_hint);
                    if (id == null)
                    {
                        return Web.Error(400, "invalid_request");
                    }
                    var token = s.Tokens.IdToken(Origin(ctx), id, "rentavik");
                    // No state is echoed, a missing redirect_uri falls back to a fixed app URI,
                    // and the token audience is fixed instead of the caller's client_id, unlike
                    // the real provider.
                    return Results.Redirect(Join(redirect_uri ?? "rentavik://apple", '?', $"code={Store.Code(12)}&id_token={token}&user_id={id.Subject}"));
                }
            });

            // Activity-sharing stand-in: authorize page, code and refresh grants, activity upload.
            app.MapGet("/api/v3/oauth/authorize", (string redirect_uri, string scope, string athlete) =>
            {
                lock (s)
                {
                    if (string.IsNullOrEmpty(redirect_uri))
                    {
                        return Web.Error(400, "invalid_request");
                    }
                    var code = Store.Code(12);
                    s.ActivityCodes[code] = athlete ?? "1";
                    // state always comes back empty, whatever the client sent, unlike OAuth 2.0,
                    // which returns the client's own value.
                    return Results.Redirect(Join(redirect_uri, '?', $"state=&code={code}&scope={Uri.EscapeDataString(scope ?? "")}"));
                }
            });
            app.MapPost("/oauth/token", (string code, string grant_type) =>
            {
                lock (s)
                {
                    // No client_id or secret is checked here or on the refresh route, unlike a
                    // real OAuth 2.0 token endpoint.
                    if (grant_type != "authorization_code" || code == null || !s.ActivityCodes.Remove(code, out var athlete))
                    {
                        return Results.Json(new { message = "Bad Request" }, statusCode: 400);
                    }
                    return Results.Json(ActivityTokens(s, athlete));
                }
            });
            app.MapPost("/api/v3/oauth/token", (string refresh_token, string grant_type) =>
            {
                lock (s)
                {
                    if (grant_type != "refresh_token" || refresh_token == null || !s.ActivityRefresh.Remove(refresh_token, out var athlete))
                    {
                        return Results.Json(new { message = "Bad Request" }, statusCode: 400);
                    }
                    return Results.Json(ActivityTokens(s, athlete));
                }
            });
            app.MapPost("/api/v3/activities", (HttpContext ctx, string name, string start_date_local, int? elapsed_time, int? distance) =>
            {
                lock (s)
                {
                    var t = Web.Credential(ctx, "Bearer");
                    if (t == null || !s.ActivityAccess.TryGetValue(t, out var e) || e.Exp < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                    {
                        return Results.Json(new { message = "Authorization Error" }, statusCode: 401);
                    }
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(start_date_local) || elapsed_time == null)
                    {
                        return Results.Json(new { message = "Bad Request" }, statusCode: 400);
                    }
                    var key = $"{e.Athlete}|{start_date_local}|{elapsed_time}";
                    if (s.Activities.TryGetValue(key, out var existing))
                    {
                        return Results.Json(new { message = $"duplicate of activity {existing}" }, statusCode: 409);
                    }
                    long id = s.Activities.Count + 1;
                    s.Activities[key] = id;
                    return Results.Json(new { id, name, start_date_local, elapsed_time, distance = distance ?? 0 }, statusCode: 201);
                }
            });
        }

        static object ActivityTokens(Store s, string athlete)
        {
            string access = Store.Code(20), refresh = Store.Code(20);
            long expiresAt = DateTimeOffset.UtcNow.AddHours(6).ToUnixTimeSeconds();
            s.ActivityAccess[access] = (athlete, expiresAt);
            s.ActivityRefresh[refresh] = athlete;
            return new { token_type = "Bearer", expires_at = expiresAt, expires_in = 21600, refresh_token = refresh, access_token = access };
        }

        static Identity Pick(Store s, string provider, string email)
        {
            if (!string.IsNullOrEmpty(email))
            {
                return Store.IdentityFor(provider, email, null);
            }
            return s.DefaultIdentity == null ? null : Store.IdentityFor(provider, s.DefaultIdentity.Email, s.DefaultIdentity.Name);
        }

        static string Join(string url, char separator, string query)
        {
            return url + (url.Contains(separator) ? "&" : separator.ToString()) + query;
        }

        static string Origin(HttpContext ctx)
        {
            return $"{ctx.Request.Scheme}://{ctx.Request.Host}";
        }
    }
}
