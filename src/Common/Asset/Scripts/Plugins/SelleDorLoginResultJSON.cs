/*
 * Declares serializable data shapes for a login result: a wrapper with a string response_code
 * holds an entity with the access token, guest flag and old or conflicting member ids, and that
 * entity nests the member profile.
 */
using UnityEngine;

[System.Serializable]
public class SelleDorLoginResultJSON
{
    public SelleDorEntity value;
    public string response_code;
}

[System.Serializable]
public class SelleDorEntity
{
    public SelleDorMember member;
    public string old_member_id;
    public string conflict_member_id;
    public string access_token;
    public string is_guest_login;
}


/// <summary>
/// Every member field is a string, including flag-like fields ending in _yn and those ending in
/// _dt, so any conversion is left to whoever reads them.
/// </summary>
[System.Serializable]
public class SelleDorMember
{
    public string adult_auth_dt;
    public string recent_app_id;
    public string last_msg_dt;
    public string profile_img_url;
    public string friend_accept_cd;
    public string member_id;
    public string status_cd;
    public string nickname;
    public string is_guest_login;
    public string member_achievement_summary;
    public string upd_dt;
    public string crt_dt;
    public string conflict_member_id;
    public string reg_nation;
    public string anonymous_yn;
    public string feeling;
    public string recent_app_title;
    public string reg_ip;
    public string adult_auth_yn;
    public string sanction;
    public string email;
    public string new_msg_yn;
    public string achieve_detail_info_list;
    public string profile_img_url_raw;
    public string reg_path;
    public string recent_login_dt;
}
