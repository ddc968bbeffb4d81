// Stand-in backend: account, session and profile routes (main backend, vendor host and upload host),
// answered from the in-memory store; no mail is really sent.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace RentaVik.Server
{
    internal static class RoutesAccount
    {
        public static void Map(WebApplication app, Store s)
        {
            // A1: log in by e-mail or ID number.
            app.MapPost("/api/v4/account/jaltenex", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var a = s.Find(b.Str("account")?.Replace(" ", ""));
                    if (a == null || !a.CheckPassword(b.Str("password")))
                    {
                        return Web.Error(401, "Wrong account or password");
                    }
                    return Results.Json(s.Tokens.Issue(a));
                }
            });

            // A2: sign up. Errors are E1 with status 200, as the app reads them.
            app.MapPost("/api/v4/account/jaltenex/create", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                string email = b.Str("email")?.Trim(), password = b.Str("password");
                lock (s)
                {
                    if (email == null || !Store.EmailPattern.IsMatch(email))
                    {
                        return Results.Json(new { error = "Invalid email" });
                    }
                    if (!Store.PasswordOk(password) || password != b.Str("confirmPassword"))
                    {
                        return Results.Json(new { error = "Invalid password" });
                    }
                    if (s.Accounts.Values.Any(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase)))
                    {
                        return Results.Json(new { error = "Email already registered" });
                    }
                    s.CreateAccount(email, password, true);
                    SendCode(s, email);
                    return Web.Ok();
                }
            });

            // A3: send a verification code (the app appends the address unescaped).
            app.MapPost("/api/account/SendVerifyCode/{**email}", (string email) =>
            {
                lock (s)
                {
                    if (email == null || !Store.EmailPattern.IsMatch(email))
                    {
                        return Web.Error(400, "Invalid email");
                    }
                    SendCode(s, email);
                    return Web.Ok();
                }
            });

            // A4: refresh, authorised by the refresh token. 401 sends the app back to log in.
            app.MapGet("/api/v4/account/refreshToken", (HttpContext ctx) =>
            {
                lock (s)
                {
                    var id = s.Tokens.Refresh(Web.Credential(ctx, "Bearer"), out var next);
                    if (id == null || !s.Accounts.TryGetValue(id, out var a))
                    {
                        return Web.Unauthorized();
                    }
                    return Results.Json(s.Tokens.Issue(a, next));
                }
            });

            // A5-A7: sign-in with the outside providers, checked against the stand-in providers.
            app.MapPost("/api/v4/account/jaltenex/google", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var id = s.Tokens.ReadIdToken(b.Str("id_token"));
                    return id == null ? Web.Error(400, "Invalid id_token") : Social(s, "google", id.Value.Sub, id.Value.Email);
                }
            });
            app.MapPost("/api/v4/account/facebook", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var t = b.Str("access_token");
                    if (t == null || !s.ProviderAccess.TryGetValue(t, out var id) || id.Provider != "facebook")
                    {
                        return Web.Error(400, "Invalid access_token");
                    }
                    return Social(s, "facebook", id.Subject, id.Email);
                }
            });
            app.MapPost("/api/v4/account/jaltenex/apple", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var id = s.Tokens.ReadIdToken(b.Str("id_token"));
                    if (id == null || id.Value.Sub != b.Str("id"))
                    {
                        return Web.Error(400, "Invalid id_token");
                    }
                    return Social(s, "apple", id.Value.Sub, id.Value.Email);
                }
            });

            // A8: give the account a (new) e-mail and password. Errors are E2 with status 200.
            app.MapPost("/api/v4/account/jaltenex/addemail", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                string email = b.Str("email")?.Trim(), password = b.Str("password");
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!a.CheckPassword(b.Str("oldPassword")))
                    {
                        return Web.VendorError(401, "Old password is wrong");
                    }
                    if (email == null || !Store.EmailPattern.IsMatch(email))
                    {
                        return Web.VendorError(400, "Invalid email");
                    }
                    if (!Store.PasswordOk(password) || password != b.Str("confirmPassword"))
                    {
                        return Web.VendorError(400, "Invalid password");
                    }
                    if (s.Accounts.Values.Any(x => x != a && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase)))
                    {
                        return Web.VendorError(409, "Email already registered");
                    }
                    if (!string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase))
                    {
                        a.EmailConfirmed = false;
                    }
                    a.Email = email;
                    a.SetPassword(password);
                    SendCode(s, email);
                    return Web.Ok();
                }
            });

            // A9: link (migrate). The credentials' account is merged into the caller's member.
            app.MapPost("/api/v4/account/jaltenex/link", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    var other = s.Find(b.Str("account")?.Replace(" ", ""));
                    if (other == null || !other.CheckPassword(b.Str("password")))
                    {
                        return Web.Error(400, "Wrong account or password");
                    }
                    if (other != a)
                    {
                        if (other.Profile != null)
                        {
                            return Web.Error(409, "This account belongs to another member");
                        }
                        a.Email = other.Email ?? a.Email;
                        a.IdNumber = other.IdNumber ?? a.IdNumber;
                        a.PasswordHash = other.PasswordHash;
                        a.Salt = other.Salt;
                        a.Roles = string.Join(",", (a.Roles + "," + other.Roles).Split(',').Where(r => r != "").Distinct());
                        foreach (var k in s.SocialLinks.Where(x => x.Value == other.Id).Select(x => x.Key).ToList())
                        {
                            s.SocialLinks[k] = a.Id;
                        }
                        s.Tokens.Forget(other.Id);
                        s.Accounts.Remove(other.Id);
                    }
                    a.Migrated = true;
                    return Results.Json(s.Tokens.Issue(a));
                }
            });

            // A10: approve a web-portal QR login.
            app.MapPost("/api/user/quickLogin", (HttpContext ctx, string key) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (string.IsNullOrEmpty(key))
                    {
                        return Web.Error(400, "No key");
                    }
                    s.QuickLogins[key] = a.Id;
                    return Web.Ok();
                }
            });

            // A12, A13: change e-mail (with the code from A3) and password.
            app.MapPut("/api/account/ChangeEmail", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                string email = b.Str("email")?.Trim();
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (email == null || !s.VerifyCodes.TryGetValue(email, out var code) || code != b.Str("verifyCode"))
                    {
                        return Web.Error(400, "Wrong verification code");
                    }
                    if (s.Accounts.Values.Any(x => x != a && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase)))
                    {
                        return Web.Error(409, "Email already registered");
                    }
                    s.VerifyCodes.Remove(email);
                    a.Email = email;
                    a.EmailConfirmed = true;
                    return Web.Ok();
                }
            });
            app.MapPut("/api/account/ChangePassword", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                string password = b.Str("password");
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!a.CheckPassword(b.Str("oldPassword")))
                    {
                        return Web.Error(400, "Old password is wrong");
                    }
                    if (!Store.PasswordOk(password) || password != b.Str("confirmPassword"))
                    {
                        return Web.Error(400, "Invalid password");
                    }
                    a.SetPassword(password);
                    return Web.Ok();
                }
            });

            // V5: vendor QR login, authorised by the renew token. Errors are E2 with status 200.
            app.MapGet("/v2/qr/login/{qrId}", (HttpContext ctx, string qrId) =>
            {
                lock (s)
                {
                    var id = s.Tokens.RenewAccount(Web.Credential(ctx, "Renew"));
                    if (id == null || !s.Accounts.ContainsKey(id))
                    {
                        return Web.VendorError(401, "Please link your account again");
                    }
                    s.QuickLogins[qrId] = id;
                    return Web.Ok();
                }
            });

            // V6: vendor password reset: Basic account:newPassword plus the Secret header.
            // No mail can be confirmed here, so the new password applies at once.
            app.MapGet("/v2/user/reset", (HttpContext ctx) =>
            {
                lock (s)
                {
                    if (s.VendorSecret == "" || ctx.Request.Headers["Secret"].ToString() != s.VendorSecret)
                    {
                        return Web.Error(403, "Forbidden");
                    }
                    string pair;
                    try
                    {
                        pair = Encoding.UTF8.GetString(Convert.FromBase64String(Web.Credential(ctx, "Basic") ?? ""));
                    }
                    catch (FormatException)
                    {
                        return Web.Error(400, "Bad credentials");
                    }
                    int colon = pair.IndexOf(':');
                    var a = colon > 0 ? s.Find(pair.Substring(0, colon)) : null;
                    if (a == null)
                    {
                        return Web.VendorError(404, "Account not found");
                    }
                    var password = pair.Substring(colon + 1);
                    if (!Store.PasswordOk(password))
                    {
                        return Web.VendorError(400, "Invalid password");
                    }
                    a.SetPassword(password);
                    if (a.Email != null)
                    {
                        s.SendMail(a.Email, "Password reset", "Your password was changed.");
                    }
                    return Web.Ok();
                }
            });

            // P1: the profile; 200 with an empty body when there is none yet.
            app.MapGet("/api/v4/user/profile", (HttpContext ctx) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    return a.Profile == null ? Results.Text("", "application/json") : Results.Json(s.ProfileOf(a));
                }
            });

            // P2: create the profile; answers the new member.
            app.MapPost("/api/v4/user/profile/create", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (a.Profile != null)
                    {
                        return Web.Error(409, "Profile already exists");
                    }
                    var p = new Member();
                    if (b == null || !Apply(p, b))
                    {
                        return Web.Error(400, "Invalid profile");
                    }
                    a.Profile = p;
                    return Results.Json(s.ProfileOf(a));
                }
            });

            // P3: update the profile (gender arrives as a string).
            app.MapPost("/api/v4/user/profile/update", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (b == null || a.Profile == null)
                    {
                        return Web.Error(400, "No profile");
                    }
                    if (b.Str("id") != a.Id)
                    {
                        return Web.Error(403, "Not your profile");
                    }
                    var idNumber = b.Str("idNumber") ?? "";
                    if (idNumber != "" && idNumber != a.IdNumber)
                    {
                        if (!Store.IdNumberPattern.IsMatch(idNumber) || s.Accounts.Values.Any(x => x.IdNumber == idNumber))
                        {
                            return Web.Error(400, "Invalid ID number");
                        }
                        a.IdNumber = idNumber;
                    }
                    if (!Apply(a.Profile, b))
                    {
                        return Web.Error(400, "Invalid profile");
                    }
                    return Results.Json(s.ProfileOf(a));
                }
            });

            // P4: resting heart rate.
            app.MapPut("/api/user/update/{memberID}/{hrRest:int}", (HttpContext ctx, string memberID, int hrRest) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (memberID != a.Id || a.Profile == null)
                    {
                        return Web.Error(403, "Not your profile");
                    }
                    a.Profile.HrRest = hrRest;
                    return Web.Ok();
                }
            });

            // P5 (upload host): headshot, multipart part "files"; served back under /images/.
            app.MapPost("/api/profile/UploadImage", async (HttpContext ctx) =>
            {
                var image = await Upload(ctx, "files");
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (image.Type == null || a.Profile == null)
                    {
                        return Web.Error(400, "No image");
                    }
                    s.Headshots[a.Id] = image;
                    a.Profile.ImageUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}/images/{a.Id}?v={Store.Code(4)}";
                    return Web.Ok();
                }
            });
            app.MapGet("/images/{memberID}", (string memberID) =>
            {
                lock (s)
                {
                    return s.Headshots.TryGetValue(memberID, out var h) ? Results.Bytes(h.Data, h.Type) : Results.NotFound();
                }
            });

            // P6 (upload host): face photo, multipart part "image". Errors are E3.
            app.MapPost("/api/v4/user/upload/face", async (HttpContext ctx) =>
            {
                var image = await Upload(ctx, "image");
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (image.Type == null)
                    {
                        return Web.Error(400, "Not a JPEG or PNG image");
                    }
                    s.Faces[a.Id] = image.Data;
                    return Web.Ok();
                }
            });
        }

        /// <summary>Copies the profile fields present in the body (create or update shape).</summary>
        static bool Apply(Member p, JsonNode b)
        {
            try
            {
                p.Name = b.Str("name") ?? p.Name;
                p.Birth = b.Str("birth") != null ? Web.WallClock(b.Str("birth")) : p.Birth;
                p.Gender = int.Parse(b.Str("gender") ?? p.Gender.ToString());
                p.Height = (double?)b["height"] ?? p.Height;
                p.Weight = (double?)b["weight"] ?? p.Weight;
                p.PerDate = (int?)b["perDate"] ?? p.PerDate;
                p.WeekMets = (int?)b["weekMets"] ?? p.WeekMets;
                p.ExType = (int?)b["exType"] ?? p.ExType;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static void SendCode(Store s, string email)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            s.VerifyCodes[email] = code;
            s.SendMail(email, "Verification code", "Your verification code is " + code);
        }

        /// <summary>Finds or creates the account of a provider identity and logs it in.</summary>
        static IResult Social(Store s, string provider, string subject, string email)
        {
            var key = provider + ":" + subject;
            var a = s.SocialLinks.TryGetValue(key, out var id) && s.Accounts.TryGetValue(id, out var linked) ? linked
                : s.Accounts.Values.FirstOrDefault(x => email != null && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase));
            if (a == null)
            {
                a = s.CreateAccount(string.IsNullOrEmpty(email) ? null : email, null, false);
                a.EmailConfirmed = true;
            }
            s.SocialLinks[key] = a.Id;
            return Results.Json(s.Tokens.Issue(a));
        }

        /// <summary>The named file part of a multipart body, with its type told by its first bytes.</summary>
        static async Task<(string Type, byte[] Data)> Upload(HttpContext ctx, string part)
        {
            if (!ctx.Request.HasFormContentType)
            {
                return (null, null);
            }
            var file = (await ctx.Request.ReadFormAsync()).Files.GetFile(part);
            if (file == null || file.Length == 0)
            {
                return (null, null);
            }
            using var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            var d = ms.ToArray();
            string type = d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 ? "image/jpeg"
                : d.Length > 7 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47 ? "image/png" : null;
            return (type, d);
        }
    }
}
