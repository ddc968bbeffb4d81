/*
 * Holds one lesson order as a single flat JSON object. It covers group, order, coach id and name,
 * menu, validity dates, weekday and time-slot lists, usage limit and approvals. It combines the
 * group and menu fields of Lesson with the per-order fields of LessonDetail, plus a coach name
 * that neither of those has. IsUsageLimitZero and ApprovalCount are JSON-ignored and derived on
 * each read.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using RentaVik.Models.jalteNex.Entities;

namespace RentaVik.Models.Member
{
    public class LessonCache : BindableBase
    {
        [JsonProperty(PropertyName = "group_id")]
        public string GroupId { get; set; }

        [JsonProperty(PropertyName = "group_name")]
        public string GroupName { get; set; }

        [JsonProperty(PropertyName = "order_id")]
        public string OrderId { get; set; }

        [JsonProperty(PropertyName = "order_time")]
        public DateTime OrderTime { get; set; }

        [JsonProperty(PropertyName = "coach_id")]
        public string CoachId { get; set; }

        [JsonProperty(PropertyName = "coach_name")]
        public string CoachName { get; set; }

        [JsonProperty(PropertyName = "menu_id")]
        public string MenuId { get; set; }
        
        [JsonProperty(PropertyName = "menu_name")]
        public string MenuName { get; set; }

        [JsonProperty(PropertyName = "menu_type")]
        public int MenuType { get; set; }

        [JsonProperty(PropertyName = "start_date")]
        public DateTime StartDate { get; set; }

        [JsonProperty(PropertyName = "end_date")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Weekdays and time periods stay as raw string lists exactly as the JSON gives them.
        /// Nothing here parses them.
        /// </summary>
        [JsonProperty(PropertyName = "weeks")]
        public List<string> Weeks { get; set; }

        [JsonProperty(PropertyName = "time_period")]
        public List<string> TimePeriod { get; set; }

        [JsonProperty(PropertyName = "usage_limit")]
        public int UsageLimit { get; set; }

        [JsonProperty(PropertyName = "approval")]
        public ObservableCollection<Approval> Approval { get; set; }


        /// <summary>
        /// This is also true when usage_limit is missing from the JSON, because an unset int stays
        /// 0.
        /// </summary>
        [JsonIgnore]
        public bool IsUsageLimitZero => UsageLimit == 0;

        [JsonIgnore]
        public int ApprovalCount => Approval.Count;
    }
}
