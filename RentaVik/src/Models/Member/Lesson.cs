/*
 * Maps a grouped lesson record from JSON. Each Lesson names a group and a menu, and carries a
 * count and a list of LessonDetail orders. Icon and CountText are JSON-ignored and computed from
 * MenuType on every read. Cases 0 and 2 share a CountText label, and any value outside 0 to 2
 * falls to the default case. LessonDetail holds one order's member, dates, weekday and time-slot
 * lists, usage limit and approvals.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace RentaVik.Models.Member
{
    /// <summary>
    /// Every property here is an auto-property or a computed getter, so none of them raises
    /// PropertyChanged despite the BindableBase base class.
    /// </summary>
    public class Lesson : BindableBase
    {
        [JsonProperty(PropertyName = "group_id")]
        public string GroupId { get; set; }

        [JsonProperty(PropertyName = "group_name")]
        public string GroupName { get; set; }

        [JsonProperty(PropertyName = "menu_id")]
        public string MenuId { get; set; }

        [JsonProperty(PropertyName = "menu_name")]
        public string MenuName { get; set; }

        [JsonProperty(PropertyName = "menu_type")]
        public int MenuType { get; set; }

        [JsonProperty(PropertyName = "count")]
        public int Count { get; set; }

        [JsonProperty(PropertyName = "details")]
        public ObservableCollection<LessonDetail> Details { get; set; }

        [JsonIgnore]
        public string Icon
        {
            get
            {
                // Example: MenuType 1 returns the second glyph string, and MenuType 7 falls
                // through to the default one.
                switch (MenuType)
                {
                    case 0:
                        return "\uF49A";
                    case 1:
                        return "\uF02D";
                    case 2:
                        return "\uF073";
                    default:
                        return "\uF2FD";
                }
            }
        }

        [JsonIgnore]
        public string CountText
        {
            get
            {
                // Example: MenuType 1 with Count 5 formats the case 1 label followed by 5.
                // MenuType 0 and 2 give the same text.
                switch (MenuType)
                {
                    case 0:
                        return string.Format("推薦次數：{0}", Count);
                    case 1:
                        return string.Format("購買人數：{0}", Count);
                    case 2:
                        return string.Format("推薦次數：{0}", Count);
                    default:
                        return string.Format("購買次數：{0}", Count);
                }
            }
        }
    }

    public class LessonDetail
    {
        [JsonProperty(PropertyName = "order_id")]
        public string OrderId { get; set; }
        /// <summary>
        /// Newtonsoft parses these dates from the JSON. A missing date leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "order_time")]
        public DateTime OrderTime { get; set; }
        [JsonProperty(PropertyName = "referrer_id")]
        public string ReferrerId { get; set; }
        [JsonProperty(PropertyName = "coach_id")]
        public string CoachId { get; set; }
        [JsonProperty(PropertyName = "member_id")]
        public string MemberId { get; set; }
        [JsonProperty(PropertyName = "member_name")]
        public string MemberName { get; set; }
        [JsonProperty(PropertyName = "start_date")]
        public DateTime StartDate { get; set; }
        [JsonProperty(PropertyName = "end_date")]
        public DateTime EndDate { get; set; }
        [JsonProperty(PropertyName = "weeks")]
        public List<string> Weeks { get; set; }
        [JsonProperty(PropertyName = "time_period")]
        public List<string> TimePeriod { get; set; }
        [JsonProperty(PropertyName = "usage_limit")]
        public int UsageLimit { get; set; }
        [JsonProperty(PropertyName = "approval")]
        public ObservableCollection<Approval> Approval { get; set; }

        /// <summary>
        /// This is also true when usage_limit is absent, since an int property left unset stays 0.
        /// </summary>
        [JsonIgnore]
        public bool IsUsageLimitZero => UsageLimit == 0;

        [JsonIgnore]
        public int ApprovalCount => Approval.Count;
    }
}
