/*
 * Keys for stored preferences, covering device ids, auth tokens and their expiry times, Strava
 * credentials, user settings and state flags. Members carry implicit values from zero, so
 * inserting one shifts the value of every later member.
 */
namespace RentaVik.Consts
{
    public enum PreferencesId
    {
        MachineGuid,
        HRDGuid,
        CSCDGuid,
        Token,
        RefreshToken,
        Jwt,
        RenewToken,
        LastRefreshTime,
        RefreshExpireTime,
        RenewExpireTime,
        Strava_Token,
        Strava_Refresh,
        Strava_ExpireTime,
        HrMax,
        HC_User,
        VersionCode,
        Field,
        FieldID,
        GroupID,
        CSwitchStatus,
        SelectedDate,
        UserRoles,
        AutoConnect,
        IntroState,
        RMBMeState,
        Email,
        Password,
        FakeDeleteAccount,
        WheelCircumference,
        AppleWatchUsed
    }
}
