/*
 * Describes one purchased order from JSON and derives display values from it, mostly from
 * MenuType. MenuType 0 hides the validity dates and the state, MenuType 1 shows weekdays and
 * coach, and any non-zero type gets a state text and colour. That state comes from comparing
 * DateTime.Now with StartDate and EndDate. CoachName and ReferrerName substitute placeholder text
 * for null or empty values, and ApprovalCount treats a missing approval list as zero. The derived
 * properties recompute on each read, but nothing raises PropertyChanged for them as time passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Prism.Mvvm;
using Xamarin.Forms;

namespace RentaVik.Models.Member
{
    public class Purchase : BindableBase
    {
        [JsonProperty(PropertyName = "group_id")]
        public string GroupId { get; set; }

        [JsonProperty(PropertyName = "group_name")]
        public string GroupName { get; set; }

        [JsonProperty(PropertyName = "order_id")]
        public string OrderId { get; set; }

        [JsonProperty(PropertyName = "order_time")]
        public DateTime OrderTime { get; set; }

        [JsonProperty(PropertyName = "referrer_id")]
        public string ReferrerId { get; set; }

        [JsonProperty(PropertyName = "coach_id")]
        public string CoachId { get; set; }

        private string coachName;
        [JsonProperty(PropertyName = "coach_name")]
        public string CoachName
        {
            get 
            {
                if(!string.IsNullOrEmpty(coachName))
                {
                    return coachName;
                }
                return "無指定";
            }
            // The setter stores the raw value. Serialization reads the getter, though, so an empty
            // coach name is written back out as the placeholder.
            set => coachName = value;
        }
        

        [JsonProperty(PropertyName = "menu_id")]
        public string MenuId { get; set; }

        [JsonProperty(PropertyName = "menu_type")]
        public int MenuType { get; set; }

        [JsonProperty(PropertyName = "menu_name")]
        public string MenuName { get; set; }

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

        [JsonIgnore]
        public string Icon
        {
            get
            {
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
        public string ReferrerName => string.IsNullOrEmpty(ReferrerId) ? "無" : ReferrerId;

        [JsonIgnore]
        public bool IsValidDatesVisible => !(MenuType == 0);

        [JsonIgnore]
        public bool IsWeeksVisible => MenuType == 1;

        [JsonIgnore]
        public bool IsCoachVisible => MenuType == 1;

        [JsonIgnore]
        public bool IsUsageLimitZero => UsageLimit == 0;

        [JsonIgnore]
        public int ApprovalCount => Approval?.Count ?? 0;

        [JsonIgnore]
        public string StateText
        {
            get
            {
                if (MenuType != 0) 
                {
                    // Example: a StartDate of tomorrow gives the first text, and an EndDate of
                    // yesterday gives the second. Inside the range, or with MenuType 0, the result
                    // is an empty string. Both comparisons are strict, so the exact start and end
                    // instants count as in range.
                    if (DateTime.Now < StartDate)
                    {
                        return "未生效";
                    }
                    else if (DateTime.Now > EndDate)
                    {
                        return "已過期";
                    }
                }
                return "";
            }
        }

        [JsonIgnore]
        public Color StateColor
        {
            get
            {
                if (MenuType != 0)
                {
                    if (DateTime.Now < StartDate)
                    {
                        // These branches mirror StateText, so each text has a matching colour:
                        // blue before the start, red after the end, and white otherwise.
                        return Color.FromHex("#1347EA");
                    }
                    else if (DateTime.Now > EndDate)
                    {
                        return Color.Red;
                    }
                }
                return Color.White;
            }
        }

        [JsonIgnore]
        public bool StateVisible
        {
            get
            {
                // Dates missing from the JSON stay DateTime.MinValue, so an absent start_date or
                // end_date hides the state for every menu type.
                if (StartDate == DateTime.MinValue || EndDate == DateTime.MinValue)
                {
                    return false;
                }

                if (MenuType != 0)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
