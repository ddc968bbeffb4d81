/*
 * Works out an age in whole years and keeps two stored access tokens current, reading and writing
 * token data and expiry times through Xamarin.Essentials Preferences. Both refresh methods return
 * 0 when the token has lapsed, 1 on no network, a failed request or an exception, and 2 when the
 * stored token is kept or was just replaced. Local times are whole seconds, DateTime ticks divided
 * by ten million.
 */
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Acr.UserDialogs;
using Prism.Services;
using System.Net;
using Xamarin.Essentials;
using RentaVik.Resources;
using RentaVik.Services;
using Newtonsoft.Json;
using RentaVik.Models.Member;
using System;

namespace RentaVik.Helpers
{
    public class CommonHelper
    {
        /// <summary>
        /// Subtracts birth year from current year, then takes one off if this year's birthday has
        /// not come yet, e.g. a birthday on the 15th of the current month with today the 10th.
        /// </summary>
        public static int CalculateAge(DateTime birthDate)
        {

            var today = DateTime.Now;
            // Calculate the age.
            var age = today.Year - birthDate.Year;
            if (today.Month < birthDate.Month || (today.Month == birthDate.Month && today.Day < birthDate.Day))
            {
                age--;
            }
            return age;
        }
        public static async Task<int> RefreshTokenAsync(IAppService _appService)
        {
            try
            {
                // A missing preference defaults to the current second, so with no stored expiry
                // the difference below is zero or less and the method returns 0.
                long expiretime = Preferences.Get("RefreshExpireTime", DateTime.Now.Ticks / 10000000);
                long renewtime = Preferences.Get("RenewExpireTime", DateTime.Now.Ticks / 10000000);
                long lasttime = Preferences.Get("LastRefreshTime", DateTime.Now.Ticks / 10000000);
                long currenttime = DateTime.Now.Ticks / 10000000;

                // token expired !
                if ((expiretime - currenttime <= 0) || (renewtime - currenttime <= 0))
                {
                    return 0;
                }

                // 刷新瞬间，刷新超频
                if ((((currenttime - lasttime) < 600) && ((currenttime - lasttime) > 2)))
                {
                    // A refresh 3 to 599 seconds ago keeps the token and returns 2 without a
                    // request; a gap of 2 seconds or less falls through and refreshes again.
                    return 2;
                }

                // Disposing the loading dialog on leaving the using block hides it on every return
                // inside.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    //检查网络连接
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                        return 1;
                    }

                    var response = await _appService.GetNewToken();

                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            // Success replaces both tokens, moves the refresh expiry 30 days ahead
                            // and records the time that drives the throttle above; RenewExpireTime
                            // is not changed here.
                            Token2 t = JsonConvert.DeserializeObject<Token2>(await response.Content.ReadAsStringAsync());
                            Preferences.Set("Token", t.AccessToken);
                            Preferences.Set("RefreshToken", t.RefreshToken);
                            Preferences.Set("RefreshExpireTime", DateTime.Now.Ticks / 10000000 + 2592000); //30 days
                            Preferences.Set("LastRefreshTime", DateTime.Now.Ticks / 10000000); // last refresh token time
                            return 2;
                        case HttpStatusCode.Unauthorized:
                            return 0;
                        default:
                            return 1;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception, including a failed deserialization, is reported to App Center and
                // gives code 1.
                Crashes.TrackError(e);
                return 1;
            }
        }


        /// <summary>
        /// Refreshes the Strava token only once its stored expiry has passed; a zero or missing
        /// expiry returns 0.
        /// </summary>
        public static async Task<int> RefreshTokenAsync_Strava(IAppService _appService)
        {
            try
            {
                long stravatime = Preferences.Get("Strava_ExpireTime", 0);
                long currenttime = DateTime.Now.Ticks / 10000000;

                // token expired !
                if (stravatime == 0)
                {
                    return 0;
                }

                if (stravatime - currenttime > 0)
                    return 2;

                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    //检查网络连接
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                        return 1;
                    }

                    var response = await _appService.RefreshStravaToken();

                    // Every non-success status, Unauthorized included, returns 1 here, whereas the
                    // main refresh returns 0 for Unauthorized.
                    if (response.IsSuccessStatusCode)
                    {
                        StravaToken t = JsonConvert.DeserializeObject<StravaToken>(await response.Content.ReadAsStringAsync());
                        Preferences.Set("Strava_Token", t.Access_Token);
                        Preferences.Set("Strava_Refresh", t.Refresh_Token);
                        // The stored expiry is the response's value as is, not derived from the
                        // local clock, and is what the next call compares.
                        Preferences.Set("Strava_ExpireTime",t.Expires_at);
                        return 2;
                    }
                    else
                        return 1;
                }
            }
            catch (System.Exception e)
            {
                Crashes.TrackError(e);
                return 1;
            }
        }
    }
}
