using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace RentaVik.Models.Member
{
    /// <summary>
    /// CompletionDate is a non-nullable DateTime; a missing "completion" leaves it as
    /// DateTime.MinValue.
    /// </summary>
    public class Approval : BindableBase
    {
        /// <summary>
        /// 식별 id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        /// <summary>
        /// The JSON key is "completion" though the property is named CompletionDate.
        /// </summary>
        [JsonProperty(PropertyName = "completion")]
        public DateTime CompletionDate { get; set; }
    }

    /// <summary>
    /// 승인요청 포스트 데이터
    /// </summary>
	public class ApprovalData
    {
        /// <summary>
        /// 멤버 아이디
        /// </summary>
        [JsonProperty(PropertyName = "member_id")]
        public string MemberId { get; set; }
        /// <summary>
        /// 센터 아이디
        /// </summary>
        [JsonProperty(PropertyName = "group_id")]
        public string GroupId { get; set; }
        /// <summary>
        /// Order and menu IDs identify what the approval request is for.
        /// </summary>
        [JsonProperty(PropertyName = "order_id")]
        public string OrderId { get; set; }
        [JsonProperty(PropertyName = "menu_id")]
        public string MenuId { get; set; }
        /// <summary>
        /// NullValueHandling has no effect on a non-nullable DateTime, so "date_time" is always
        /// sent, as DateTime.MinValue if unset.
        /// </summary>
        [JsonProperty(PropertyName = "date_time", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Left out of the JSON when null, so a new request can be sent without an id.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
    }

    /// <summary>
    /// 출석정보
    /// </summary>
    public class Attendance : BindableBase
    {
        /// <summary>
        /// 날짜
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        public string Date { get; set; }
        /// <summary>
        /// 시간
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public string Time { get; set; }
        /// <summary>
        /// Attendance state as an integer code; Date and Time stay unparsed strings.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
    }

    /// <summary>
    /// 이메일 변경 POST 데이터
    /// </summary>
    public class ChangeEmailModel
    {
        /// <summary>
        /// Email address
        /// </summary>
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        /// <summary>
        /// Certification number
        /// </summary>
        [JsonProperty(PropertyName = "verifyCode")]
        public string VerifyCode { get; set; }
    }

    /// <summary>
    /// 비밀번호 변경 POST 데이터
    /// </summary>
    public class ChangePasswordModel
    {
        /// <summary>
        /// 원래 비밀번호
        /// </summary>
        [JsonProperty(PropertyName = "oldPassword")]
        public string OldPassword { get; set; }
        /// <summary>
        /// 비밀번호
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
        /// <summary>
        /// 확인용 비밀번호
        /// </summary>
        [JsonProperty(PropertyName = "confirmPassword")]
        public string ConfirmPassword { get; set; }
    }

    /// <summary>
    /// 프로필 등록 POST 데이터
    /// </summary>
    public class CreateProfileModel
    {
        /// <summary>
        /// Registration method
        /// 0 : Basic, 1 : Facebook, 2 : Google
        /// </summary>
        [JsonProperty(PropertyName = "exType")]
        public byte EXType { get; set; }

        /// <summary>
        /// 이름
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 생년월일
        /// </summary>
        [JsonProperty(PropertyName = "birth")]
        public DateTime Birth { get; set; }

        /// <summary>
        /// 성별
        /// </summary>
        [JsonProperty(PropertyName = "gender")]
        public int Gender { get; set; }

        /// <summary>
        /// 키
        /// </summary>
        [JsonProperty(PropertyName = "height")]
        public double Height { get; set; }

        /// <summary>
        /// 몸무게
        /// </summary>
        [JsonProperty(PropertyName = "weight")]
        public double Weight { get; set; }
    }

    /// <summary>
    /// 페이스북 토큰
    /// </summary>
	[JsonObject]
    public class FacebookToken
    {
        /// <summary>
        /// Facebook token response; names follow the provider's snake_case keys.
        /// </summary>
        [JsonProperty(PropertyName = "access_token")]
        public string Access_Token { get; set; }
        /// <summary>
        /// Expiration values are ints, so the JSON numbers must fit in 32 bits.
        /// </summary>
        [JsonProperty(PropertyName = "data_access_expiration_time")]
        public int Data_access_expiration_time { get; set; }
        [JsonProperty(PropertyName = "expires_in")]
        public int Expires_in { get; set; }
    }

    /// <summary>
    /// 구글 토큰
    /// </summary>
	[JsonObject]
    public class GoogleToken
    {
        /// <summary>
        /// 로그인 후 토큰 
        /// </summary>
        [JsonProperty(PropertyName = "access_token")]
        public string Access_Token { get; set; }
        /// <summary>
        /// 토근의 잔여 시간(초 단위)
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public int Expires_in { get; set; }
        /// <summary>
        /// 토근 갱신시 사용
        /// </summary>
        [JsonProperty(PropertyName = "refresh_token")]
        public string Refresh_Token { get; set; }
        /// <summary>
        /// 토큰 URL
        /// </summary>
        [JsonProperty(PropertyName = "scope")]
        public string Scope { get; set; }
        /// <summary>
        /// 항상 베어러
        /// </summary>
        [JsonProperty(PropertyName = "token_type")]
        public string Token_Type { get; set; }
        /// <summary>
        /// ID token from the Google sign-in response, kept next to the access token.
        /// </summary>
        [JsonProperty(PropertyName = "id_token")]
        public string Id_Token { get; set; }
    }
}
