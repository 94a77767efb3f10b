/*
 * Holds the login state in static fields, so every caller shares one copy for the life of the
 * process, read and written through paired static setters and getters without any instance. The
 * getters for member id, access token and region turn null or empty into string.Empty, so callers
 * always get a non-null string from them.
 */
using UnityEngine;


public class PPLoginMemberInfo{
    private static bool PPIsLogin;
    /// <summary>
    /// Starts as true, so the user counts as a guest until SetIsGuestLogin is called.
    /// </summary>
    private static bool PPIsGuestLogin = true;
    private static string PPMemberId;
    private static string PPAccessToken;
    private static string PPRegNation;
    private static string PPConflictMemberID;



    public static void SetPPIsLogin(bool value)
    {
        PPIsLogin = value;
    }

    public static bool GetPPIsLogin()
    {
        return PPIsLogin;
    }
    public static void SetPPMemberId(string value)
    {
        PPMemberId = value;
    }

    public static string GetPPMemberId()
    {
        return PPMemberId != null && PPMemberId.Length > 0 ? PPMemberId : string.Empty;
    }

    public static void SetPPAccessToken(string value)
    {
        PPAccessToken = value;
    }

    public static string GetPPAccessToken()
    {
        return PPAccessToken != null && PPAccessToken.Length > 0 ? PPAccessToken : string.Empty;
    }

    public static void SetPPRegNation(string value)
    {
        PPRegNation = value;
    }

    public static string GetPPRegNation()
    {
        return PPRegNation != null && PPRegNation.Length > 0 ? PPRegNation : string.Empty;
    }


    /// <summary>
    /// Only the exact lowercase string "true" marks a guest; "True" or any other text clears the
    /// flag, and a null value throws when Equals is called on it.
    /// </summary>
    public static void SetIsGuestLogin(string value)
    {
        if (value.Equals("true"))
        {
            PPIsGuestLogin = true;
        }
        else
        {
            PPIsGuestLogin = false;
        }
 
    }

    public static bool GetPPIsGuestLogin()
    {
        return PPIsGuestLogin;
    }


    public static void SetPPConflictMemberID(string value)
    {
        PPConflictMemberID = value;
    }

    /// <summary>
    /// Unlike the other string getters, this one returns the stored value as it is, which may be
    /// null.
    /// </summary>
    public static string GetPPConflictMemberID()
    {
        return PPConflictMemberID;
    }

}
