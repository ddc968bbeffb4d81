/*
 * Holds a member ID, log time, history flag and title as bindable properties, with an
 * auto-increment SQLite primary key; the classes derived from it in this namespace add their own
 * settings on top.
 */
using Prism.Mvvm;
using System;
using SQLite;

namespace RentaVik.Models.ExParam
{
    public class ExParam : BindableBase
    {
        /// <summary>
        /// SQLite assigns Id on insert; Id is a plain auto-property, so changing it raises no
        /// change notification.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { set; get; }

        private string _memberID;
        public string MemberID
        {
            get => _memberID;
            // Prism's SetProperty raises PropertyChanged only when the new value differs from the
            // stored one.
            set => SetProperty(ref _memberID, value);
        }
        private DateTime _logTime;
        public DateTime LogTime
        {
            get => _logTime;
            set => SetProperty(ref _logTime, value);
        }

        private bool _isHistory;
        public bool IsHistory
        {
            get => _isHistory;
            set => SetProperty(ref _isHistory, value);
        }
        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
    }
}
