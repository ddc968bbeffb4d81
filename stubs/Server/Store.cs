// Stand-in backend: the in-memory state of the server stand-in, loaded from seed.json at start.
// Only the tokens are kept on disk (Tokens.cs); no real service or mail system is reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace RentaVik.Server
{
    /// <summary>A login of the backend; Profile is null until the app creates the member profile.</summary>
    internal sealed class Account
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string IdNumber { get; set; }
        public string Roles { get; set; } = "";
        public bool Migrated { get; set; }
        public bool EmailConfirmed { get; set; }
        public Member Profile { get; set; }
        internal string PasswordHash;
        internal byte[] Salt;

        internal void SetPassword(string password)
        {
            Salt = RandomNumberGenerator.GetBytes(16);
            PasswordHash = Hash(password, Salt);
        }

        internal bool CheckPassword(string password)
        {
            return PasswordHash != null && password != null && PasswordHash == Hash(password, Salt);
        }

        internal bool HasRole(string role)
        {
            return Roles.Split(',').Any(r => r.Trim() == role);
        }

        static string Hash(string password, byte[] salt)
        {
            return Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32));
        }
    }

    /// <summary>The member profile as the app reads it (camelCase names on the wire).</summary>
    internal sealed class Member
    {
        public string MemberID { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string Name { get; set; } = "";
        public DateTime Birth { get; set; }
        public int Gender { get; set; }
        public double? HrMAC { get; set; }
        public double Height { get; set; }
        public double Weight { get; set; }
        public double Moc { get; set; }
        public int ExType { get; set; } = 1;
        public int WeekMets { get; set; }
        public double TotalMets { get; set; }
        public int HrRest { get; set; }
        public int PerDate { get; set; }
        public string ImageUrl { get; set; } = "";
        public string IdNumber { get; set; }
    }

    /// <summary>One bought plan (order); menu_type 0, 1 or 2 as the app shows them.</summary>
    public sealed class Purchase
    {
        [JsonIgnore] public string MemberId { get; set; }
        [JsonPropertyName("group_id")] public string GroupId { get; set; }
        [JsonPropertyName("group_name")] public string GroupName { get; set; }
        [JsonPropertyName("order_id")] public string OrderId { get; set; }
        [JsonPropertyName("order_time")] public DateTime OrderTime { get; set; }
        [JsonPropertyName("referrer_id")] public string ReferrerId { get; set; } = "";
        [JsonPropertyName("coach_id")] public string CoachId { get; set; } = "";
        [JsonPropertyName("coach_name")] public string CoachName { get; set; } = "";
        [JsonPropertyName("menu_id")] public string MenuId { get; set; }
        [JsonPropertyName("menu_type")] public int MenuType { get; set; }
        [JsonPropertyName("menu_name")] public string MenuName { get; set; }
        [JsonPropertyName("start_date")] public DateTime StartDate { get; set; }
        [JsonPropertyName("end_date")] public DateTime EndDate { get; set; }
        [JsonPropertyName("weeks")] public List<string> Weeks { get; set; } = new List<string>();
        [JsonPropertyName("time_period")] public List<string> TimePeriod { get; set; } = new List<string>();
        [JsonPropertyName("usage_limit")] public int UsageLimit { get; set; }
        [JsonPropertyName("approval")] public List<Approval> Approval { get; set; } = new List<Approval>();
    }

    public sealed class Approval
    {
        [JsonPropertyName("id")] public string Id { get; set; }
        [JsonPropertyName("completion")] public DateTime Completion { get; set; }
    }

    /// <summary>One uploaded row (one second) of a workout, bound case-insensitively from the app's JSON.</summary>
    internal sealed class Row
    {
        public string MachineID { get; set; }
        public string LogTime { get; set; }
        public string MemberID { get; set; }
        public int LogSeq { get; set; }
        public int Targetseconds { get; set; }
        public int Statusseconds { get; set; }
        public int Heartrate { get; set; }
        public int Speed { get; set; }
        public int Stroke { get; set; }
        public int Distance { get; set; }
        public int Calories { get; set; }
        public int Watt { get; set; }
        public int Loads { get; set; }
        public int RPM { get; set; }
        public int Time500 { get; set; }
        public int Incline { get; set; }
        public float TotalMets { get; set; }
        public string MachineName { get; set; }
        public int RPE { get; set; }
        public string Status { get; set; }
        public double Moc { get; set; }
        public int HrRest { get; set; }
    }

    internal sealed class Workout
    {
        public int Id;
        public string MemberId;
        public string Key;
        public bool IsTest;
        public string Strength;
        public int Percentile;
        public DateTime LogTime;
        public List<Row> Rows;
    }

    internal sealed class Fittvp
    {
        [JsonPropertyName("fittvp_Id")] public string FittvpId { get; set; }
        [JsonPropertyName("order")] public byte Order { get; set; }
        [JsonPropertyName("device_type")] public int DeviceType { get; set; }
        [JsonPropertyName("target_seconds")] public string TargetSeconds { get; set; }
        [JsonPropertyName("mets")] public string Mets { get; set; }
        [JsonPropertyName("program")] public string Program { get; set; }
    }

    internal sealed class Group
    {
        public string GroupID { get; set; }
        public string GroupName { get; set; }
        public string Ip { get; set; } = "";
        public List<string> Members { get; set; } = new List<string>();
    }

    internal sealed class Template
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<int> DeviceTypes { get; set; }
        public JsonElement Program { get; set; }
    }

    internal sealed class Firmware
    {
        public string Version { get; set; }
        public string Family { get; set; } = "";
        public string Channel { get; set; } = "release";
        public string Changelog { get; set; } = "";
        [JsonIgnore] public byte[] Zip;
    }

    internal sealed record Identity(string Provider, string Subject, string Email, string Name);

    internal sealed record AttendanceEntry(string MemberId, string GroupId, DateTime At, int Status);

    public sealed class Store
    {
        internal readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        internal readonly Dictionary<string, Group> Groups = new Dictionary<string, Group>();
        internal readonly Dictionary<string, string> SocialLinks = new Dictionary<string, string>();
        internal readonly Dictionary<string, string> VerifyCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, string> QuickLogins = new Dictionary<string, string>();
        internal readonly List<Purchase> Purchases = new List<Purchase>();
        internal readonly Dictionary<string, HashSet<string>> LessonCache = new Dictionary<string, HashSet<string>>();
        internal readonly Dictionary<string, string> MemberCodes = new Dictionary<string, string>();
        internal readonly List<AttendanceEntry> Attendance = new List<AttendanceEntry>();
        internal readonly Dictionary<int, Workout> Workouts = new Dictionary<int, Workout>();
        internal readonly List<System.Text.Json.Nodes.JsonObject> PartnerWorkouts = new List<System.Text.Json.Nodes.JsonObject>();
        internal readonly Dictionary<string, List<Fittvp>> Fittvps = new Dictionary<string, List<Fittvp>>();
        internal readonly Dictionary<string, (string Type, byte[] Data)> Headshots = new Dictionary<string, (string, byte[])>();
        internal readonly Dictionary<string, byte[]> Faces = new Dictionary<string, byte[]>();
        internal readonly Dictionary<string, (Identity Id, string Redirect)> ProviderCodes = new Dictionary<string, (Identity, string)>();
        internal readonly Dictionary<string, Identity> ProviderAccess = new Dictionary<string, Identity>();
        internal readonly Dictionary<string, string> ActivityCodes = new Dictionary<string, string>();
        internal readonly Dictionary<string, (string Athlete, long Exp)> ActivityAccess = new Dictionary<string, (string, long)>();
        internal readonly Dictionary<string, string> ActivityRefresh = new Dictionary<string, string>();
        internal readonly Dictionary<string, long> Activities = new Dictionary<string, long>();
        internal Dictionary<string, List<JsonElement>> Sensors = new Dictionary<string, List<JsonElement>>();
        internal List<Template> Templates = new List<Template>();
        internal List<Firmware> Firmware = new List<Firmware>();
        internal Identity DefaultIdentity;
        internal string VendorSecret = "";
        internal readonly Tokens Tokens = new Tokens();
        int nextWorkout = 1, nextMember = 1, nextOrder = 1;

        internal static readonly Regex EmailPattern = new Regex(@"^[^@\s/?#]+@[^@\s/?#]+\.[^@\s/?#]+$");
        internal static readonly Regex IdNumberPattern = new Regex(@"^[A-Z]\d{9}$");

        /// <summary>
        /// Adds a purchase (order) for the member named by account (memberID, e-mail or ID number).
        /// Fills order_id, order_time, group_name and coach_name where they are empty.
        /// </summary>
        public Purchase AddPurchase(string account, Purchase purchase)
        {
            lock (this)
            {
                var member = (account != null && Accounts.TryGetValue(account, out var byId) ? byId : Find(account)) ?? throw new ArgumentException("unknown account " + account);
                purchase.MemberId = member.Id;
                purchase.OrderId ??= $"OD{nextOrder++:D6}";
                if (purchase.OrderTime == default)
                {
                    purchase.OrderTime = DateTime.Now;
                }
                if (string.IsNullOrEmpty(purchase.GroupName) && purchase.GroupId != null && Groups.TryGetValue(purchase.GroupId, out var g))
                {
                    purchase.GroupName = g.GroupName;
                }
                if (string.IsNullOrEmpty(purchase.CoachName) && !string.IsNullOrEmpty(purchase.CoachId) && Accounts.TryGetValue(purchase.CoachId, out var coach))
                {
                    purchase.CoachName = coach.Profile?.Name ?? "";
                }
                purchase.Approval ??= new List<Approval>();
                Purchases.Add(purchase);
                return purchase;
            }
        }

        /// <summary>The account whose login is this e-mail or ID number.</summary>
        internal Account Find(string account)
        {
            if (string.IsNullOrEmpty(account))
            {
                return null;
            }
            return Accounts.Values.FirstOrDefault(x => string.Equals(x.Email, account, StringComparison.OrdinalIgnoreCase) || x.IdNumber == account);
        }

        internal Account CreateAccount(string email, string password, bool migrated)
        {
            var a = new Account { Id = NewMemberId(), Email = email, Migrated = migrated };
            if (password != null)
            {
                a.SetPassword(password);
            }
            Accounts[a.Id] = a;
            return a;
        }

        string NewMemberId()
        {
            string id;
            do
            {
                id = $"RV{nextMember++:D6}";
            }
            while (Accounts.ContainsKey(id) || Tokens.Issued(id));
            return id;
        }

        internal int NextWorkoutId()
        {
            return nextWorkout++;
        }

        /// <summary>The profile with the account's login fields copied in, ready to send.</summary>
        internal Member ProfileOf(Account a)
        {
            var m = a.Profile;
            m.MemberID = a.Id;
            m.Email = a.Email ?? "";
            m.IdNumber = a.IdNumber ?? "";
            m.EmailConfirmed = a.EmailConfirmed;
            return m;
        }

        internal IEnumerable<Group> GroupsOf(string memberId)
        {
            return Groups.Values.Where(g => g.Members.Contains(memberId));
        }

        /// <summary>No mail system here: the mail is printed.</summary>
        internal void SendMail(string to, string subject, string body)
        {
            Console.WriteLine($"[server mail] to {to}: {subject}: {body}");
        }

        internal static bool PasswordOk(string p)
        {
            return p != null && p.Length >= 8 && p.Count(char.IsLetter) >= 2 && !p.Contains(' ');
        }

        internal static string Code(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }

        internal static Identity IdentityFor(string provider, string email, string name)
        {
            var sub = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(provider + ":" + email.ToLowerInvariant()))).Substring(0, 16).ToLowerInvariant();
            return new Identity(provider, sub, email, name ?? email.Split('@')[0]);
        }

        sealed class SeedFile
        {
            public string VendorSecret { get; set; }
            public SeedIdentity SocialIdentity { get; set; }
            public List<SeedAccount> Accounts { get; set; } = new List<SeedAccount>();
            public List<Group> Groups { get; set; } = new List<Group>();
            public Dictionary<string, List<JsonElement>> Sensors { get; set; } = new Dictionary<string, List<JsonElement>>();
            public List<Template> Templates { get; set; } = new List<Template>();
            public List<Firmware> Firmware { get; set; } = new List<Firmware>();
        }

        sealed class SeedIdentity
        {
            public string Email { get; set; }
            public string Name { get; set; }
        }

        sealed class SeedAccount
        {
            public string Id { get; set; }
            public string Email { get; set; }
            public string IdNumber { get; set; }
            public string Password { get; set; }
            public string Roles { get; set; } = "";
            public bool Migrated { get; set; } = true;
            public Member Profile { get; set; }
        }

        internal static Store Load(string path)
        {
            var seed = JsonSerializer.Deserialize<SeedFile>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));
            var s = new Store { VendorSecret = seed.VendorSecret ?? "", Sensors = seed.Sensors, Templates = seed.Templates, Firmware = seed.Firmware };
            foreach (var sa in seed.Accounts)
            {
                var a = new Account { Id = sa.Id, Email = sa.Email, IdNumber = sa.IdNumber, Roles = sa.Roles ?? "", Migrated = sa.Migrated, EmailConfirmed = true, Profile = sa.Profile };
                if (sa.Password != null)
                {
                    a.SetPassword(sa.Password);
                }
                s.Accounts[a.Id] = a;
            }
            foreach (var g in seed.Groups)
            {
                s.Groups[g.GroupID] = g;
            }
            if (seed.SocialIdentity?.Email != null)
            {
                s.DefaultIdentity = IdentityFor("", seed.SocialIdentity.Email, seed.SocialIdentity.Name);
            }
            foreach (var f in s.Firmware)
            {
                f.Zip = MakeFirmwareZip(f.Version);
            }
            return s;
        }

        /// <summary>A DFU package: manifest, init packet (the image's SHA-256, then its version) and an application image derived from the version.</summary>
        static byte[] MakeFirmwareZip(string version)
        {
            var image = new byte[8192];
            var block = SHA256.HashData(Encoding.UTF8.GetBytes(version));
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = (byte)(block[i % block.Length] ^ i);
            }
            using var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                void Add(string name, byte[] data)
                {
                    using var e = zip.CreateEntry(name).Open();
                    e.Write(data, 0, data.Length);
                }
                Add("manifest.json", Encoding.UTF8.GetBytes($"{{\"manifest\":{{\"application\":{{\"bin_file\":\"{version}.bin\",\"dat_file\":\"{version}.dat\"}}}}}}"));
                Add(version + ".dat", SHA256.HashData(image).Concat(Encoding.UTF8.GetBytes(version)).ToArray());
                Add(version + ".bin", image);
            }
            return ms.ToArray();
        }
    }
}
