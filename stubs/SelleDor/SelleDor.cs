// Stand-in for the SelleDor (PPlus / Bribevel) platform SDK: guest login, prices, purchases and tracking, answered here on later frames; no sign-in, billing or network.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SelleDor.Unity
{
    public static class Constants
    {
        public enum TargetServer { Real, Sandbox }
        public enum LogLevel { None, Debug }
        public enum PlatformCode { NONE }

        public static class Android
        {
            public enum Market { GooglePlay }
            public enum ScreenOrientation { Portrait }
        }

        public static class iOS
        {
            public enum PurchaseVersion { Default }
            public enum SupportedScreenOrientation { Portrait }
        }
    }

    // The app's SDK settings (set in the editor in the real project; blank here).
    public static class SelleDorSettings
    {
        public static int BribevelAppId = 0;
        public static string BribevelAppKey = "";
        public static string BribevelAppSecret = "";
        public static Constants.TargetServer TargetServer = Constants.TargetServer.Real;
        public static Constants.LogLevel LogLevel = Constants.LogLevel.None;
        public static string GcmSenderId = "";
    }

    public static class JSON
    {
        public static string ToJson(IDictionary<string, object> dict) { return JsonConvert.SerializeObject(dict); }
    }

    public static class PPUtils
    {
        public static void Log(string tag, string message) { Player.Log("SelleDor: " + tag + message); }
    }

    // A pair of callbacks, each given the SDK's JSON answer.
    public class PPEventHandler
    {
        readonly Action<string> onSuccess, onFailure;

        public PPEventHandler(Action<string> onSuccess, Action<string> onFailure)
        {
            this.onSuccess = onSuccess;
            this.onFailure = onFailure;
        }

        internal void Succeed(string json) { if (onSuccess != null) onSuccess(json); }
        internal void Fail(string json) { if (onFailure != null) onFailure(json); }
    }

    public class PPPlugController
    {
        static readonly PPPlugController instance = new PPPlugController();
        public static PPPlugController Instance { get { return instance; } }

        // Raised for a purchase left unfinished at the last login; this stand-in keeps none.
        public event Action<string> OnRetryPurchase;

        static bool nextPurchasePaid;
        string memberId, accessToken;
        int serial;

        PPPlugController() { }

        // Test hook (not SDK API): the next purchase answers paid, once.
        public static void PlayerNextPurchasePaid() { nextPurchasePaid = true; }

        // Not SDK API: Player.Reset forgets a paid answer no purchase took.
        public static void PlayerReset() { nextPurchasePaid = false; }

        public void Initialize(string propertyJson) { Player.Log("SelleDor: Initialize " + propertyJson); }

        public void SetAdvertisePolicyLocal(bool push, bool night) { Player.Log("SelleDor: SetAdvertisePolicyLocal " + push + " " + night); }

        public void LogTrackingEvent(string category, string action) { Player.Log("SelleDor: tracking " + category + " " + action); }

        public void LoginByGamePlayIdGuest(PPEventHandler handler)
        {
            if (memberId == null)
            {
                memberId = Guid.NewGuid().ToString("N").Substring(0, 16);
                accessToken = Guid.NewGuid().ToString("N");
            }
            JObject member = new JObject { ["member_id"] = memberId, ["reg_nation"] = Nation() };
            Answer(handler, true, new JObject
            {
                ["member"] = member, ["conflict_member_id"] = "", ["access_token"] = accessToken, ["is_guest_login"] = "true"
            });
        }

        // No store is reached here, so there is no price to give: the request fails.
        public void GetPriceLocalization(string[] productIds, PPEventHandler handler)
        {
            Answer(handler, false, Failure("No prices here."));
        }

        public void Purchase(string productId, PPEventHandler handler)
        {
            Player.Log("SelleDor: Purchase " + productId);
            if (TakePaid()) Answer(handler, true, Paid(productId));
            else Answer(handler, false, Failure(NotPaid));
        }

        // No purchase is kept here, so there is never anything to restore.
        public void RestoreCompletedPurchases(PPEventHandler handler)
        {
            Player.Log("SelleDor: RestoreCompletedPurchases");
            Answer(handler, false, Failure(NotPaid));
        }

        public void RestoreAllTransaction(PPEventHandler handler)
        {
            Player.Log("SelleDor: RestoreAllTransaction");
            Answer(handler, false, Failure(NotPaid));
        }

        public void FinishPurchase(string transactionId, string payId, object extra)
        {
            Player.Log("SelleDor: FinishPurchase " + transactionId + " " + payId);
        }

        bool TakePaid()
        {
            bool paid = nextPurchasePaid;
            nextPurchasePaid = false;
            return paid;
        }

        JObject Paid(string productId)
        {
            serial++;
            return new JObject
            {
                ["pay_id"] = "PAY" + serial, ["store_product_id"] = productId, ["transaction_id"] = "GPA." + Guid.NewGuid().ToString("N"),
                ["purchase_token"] = Guid.NewGuid().ToString("N"), ["developer_payload"] = Guid.NewGuid().ToString("N")
            };
        }

        const string NotPaid = "The purchase was not paid.";

        static JObject Failure(string message)
        {
            return new JObject { ["result_msg"] = message };
        }

        // The store's country, after the device language.
        static string Nation()
        {
            SystemLanguage lang = Application.systemLanguage;
            return lang == SystemLanguage.Japanese ? "JP" : lang == SystemLanguage.Korean ? "KR" : "US";
        }

        // Calls back on a later frame with {"value": value}.
        static void Answer(PPEventHandler handler, bool success, JObject value)
        {
            string json = new JObject { ["value"] = value }.ToString(Formatting.None);
            Player.Later(1, () => { if (success) handler.Succeed(json); else handler.Fail(json); });
        }
    }
}
