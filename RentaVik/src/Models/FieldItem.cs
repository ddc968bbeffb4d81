/*
 * Store record whose plain auto-properties raise no change notifications despite deriving from
 * BindableBase.
 */
using Prism.Mvvm;

namespace RentaVik.Models
{
	public class FieldItem : BindableBase
	{
		public string GroupID { get; set; }		//  매장아이디
		public string GroupName { get; set; }	//  매장이름
        public string Image { get; set; }       //  배경이미지 URL
    }
}
