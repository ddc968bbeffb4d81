/*
 * Pairs a Title that notifies bound views on change with Id and Description, which are plain
 * auto-properties and raise no notifications.
 */
using Prism.Mvvm;

namespace RentaVik.Models.ExParam
{
    public class ExParamItem : BindableBase
    {
        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        public int Id { set; get; }
        public string Description { set; get; }
    }
}
