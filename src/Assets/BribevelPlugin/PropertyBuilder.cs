using System.Collections.Generic;

namespace SelleDor.Unity
{
	/// <summary>
	/// PropertyBuilder
	/// </summary>
	public sealed class PropertyBuilder
	{
		/// <summary>
		/// The three credentials are set only by the public constructor, and Build always writes
		/// them, even when they are null.
		/// </summary>
		int appId;
		string appKey;
		string appSecret;
		/// <summary>
		/// Nullable flags tell "never set" apart from false. Build leaves unset flags out, so the
		/// receiving side falls back to its own default for them.
		/// </summary>
		bool? displaySdkVersion;
		bool? requestTimeout;
		bool? requireAgeVerification;
		bool? enableCameraGalleryProfile;
		bool? allowOldPolicy;
		bool? shareUdid;
		bool? useAnalytics;
		/// <summary>
		/// Enum options are not nullable. If no setter is called they keep the enum's zero value,
		/// and Build still writes that value.
		/// </summary>
		Constants.TargetServer targetServer;
		Constants.LogLevel logLevel;
		bool? useRetryUnfinishedPurchaseOnLogin;
		/// <summary>
		/// String options count as unset when null or empty, so an empty string can never be sent.
		/// </summary>
		string extraSessionInfo;
		string externalPlatformSessionId;
		Constants.PlatformCode externalPlatformCode;
		string externalAccessToken;
		string externalNickname;
		string externalProfileImgUrl;
		bool? androidAllowVm;
		string androidGcmSenderId;
		Constants.Android.Market androidMarket;
		string androidTstoreApplicationId;
		string androidOnestoreApplicationId;
		string androidOllehApplicationId;
		string androidOzApplicationId;
		Constants.Android.ScreenOrientation androidScreenOrientation;
		Constants.Android.ScreenOrientation androidCsboardOrientation;
		bool? androidUseImei;
		Constants.iOS.PurchaseVersion iosPurchaseVersion;
		Constants.iOS.SupportedScreenOrientation iosScreenOrientation;
		Constants.iOS.SupportedScreenOrientation iosCsboardOrientation;
		string wsaAppVersion;

		/// <summary>
		/// Private so that every instance has to go through the constructor that takes the app
		/// credentials.
		/// </summary>
		PropertyBuilder() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="SelleDor.Unity.PropertyBuilder"/> class with the specified appId, appKey, appSecret.
		/// </summary>
		/// <param name="appId">Application identifier.</param>
		/// <param name="appKey">Application key.</param>
		/// <param name="appSecret">Application secret.</param>
		public PropertyBuilder(int appId, string appKey, string appSecret)
		{
			this.appId = appId;
			this.appKey = appKey;
			this.appSecret = appSecret;
		}

		/// <summary>
		/// Sets whether to display the sdk version.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="displaySdkVersion">Display sdk version.</param>
		public PropertyBuilder DisplaySdkVersion(bool displaySdkVersion)
		{
			// Each setter overwrites the stored value and returns the same instance so calls can
			// be chained. If an option is set twice, the last call wins.
			this.displaySdkVersion = displaySdkVersion;
			return this;
		}

		/// <summary>
		/// Sets the request timeout.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="requestTimeout">Request timeout.</param>
		public PropertyBuilder RequestTimeout(bool requestTimeout)
		{
			this.requestTimeout = requestTimeout;
			return this;
		}

		/// <summary>
		/// Sets the require age verification.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="requireAgeVerification">Require age verification.</param>
		public PropertyBuilder RequireAgeVerification(bool requireAgeVerification)
		{
			this.requireAgeVerification = requireAgeVerification;
			return this;
		}

		/// <summary>
		/// Sets the enable camera gallery profile.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="enableCameraGalleryProfile">Enable camera gallery profile.</param>
		public PropertyBuilder EnableCameraGalleryProfile(bool enableCameraGalleryProfile)
		{
			this.enableCameraGalleryProfile = enableCameraGalleryProfile;
			return this;
		}

		/// <summary>
		/// Sets the allow old policy.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="allowOldPolicy">Allow old policy.</param>
		public PropertyBuilder AllowOldPolicy(bool allowOldPolicy)
		{
			this.allowOldPolicy = allowOldPolicy;
			return this;
		}

		/// <summary>
		/// Sets the share udid.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="shareUdid">Share udid.</param>
		public PropertyBuilder ShareUdid(bool shareUdid)
		{
			this.shareUdid = shareUdid;
			return this;
		}

		/// <summary>
		/// Sets the use analytics.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="useAnalytics">Use analytics.</param>
		public PropertyBuilder UseAnalytics(bool useAnalytics)
		{
			this.useAnalytics = useAnalytics;
			return this;
		}

		/// <summary>
		/// Sets the target server.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="targetServer">Target server.</param>
		public PropertyBuilder TargetServer(Constants.TargetServer targetServer)
		{
			this.targetServer = targetServer;
			return this;
		}

		/// <summary>
		/// Sets the log level.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="logLevel">Log level.</param>
		public PropertyBuilder LogLevel(Constants.LogLevel logLevel)
		{
			this.logLevel = logLevel;
			return this;
		}

		/// <summary>
		/// Sets the use retry unfinished purchase on login.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="useRetryUnfinishedPurchaseOnLogin">Use retry unfinished purchase on login.</param>
		public PropertyBuilder UseRetryUnfinishedPurchaseOnLogin(bool useRetryUnfinishedPurchaseOnLogin)
		{
			this.useRetryUnfinishedPurchaseOnLogin = useRetryUnfinishedPurchaseOnLogin;
			return this;
		}

		/// <summary>
		/// Sets the extra session info.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="extraSessionInfo">Extra session info.</param>
		public PropertyBuilder ExtraSessionInfo(string extraSessionInfo)
		{
			this.extraSessionInfo = extraSessionInfo;
			return this;
		}

		/// <summary>
		/// Sets the external platform session identifier.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="externalPlatformSessionId">External platform session identifier.</param>
		public PropertyBuilder ExternalPlatformSessionId(string externalPlatformSessionId)
		{
			this.externalPlatformSessionId = externalPlatformSessionId;
			return this;
		}

		/// <summary>
		/// Sets the external platform code.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="externalPlatformCode">External platform code.</param>
		public PropertyBuilder ExternalPlatformCode(Constants.PlatformCode externalPlatformCode)
		{
			this.externalPlatformCode = externalPlatformCode;
			return this;
		}

		/// <summary>
		/// Sets the external access token.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="externalAccessToken">External access token.</param>
		public PropertyBuilder ExternalAccessToken(string externalAccessToken)
		{
			this.externalAccessToken = externalAccessToken;
			return this;
		}

		/// <summary>
		/// Sets the external nickname.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="externalNickname">External nickname.</param>
		public PropertyBuilder ExternalNickname(string externalNickname)
		{
			this.externalNickname = externalNickname;
			return this;
		}

		/// <summary>
		/// Sets the external profile image URL.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="externalProfileImgUrl">External profile image URL.</param>
		public PropertyBuilder ExternalProfileImgUrl(string externalProfileImgUrl)
		{
			this.externalProfileImgUrl = externalProfileImgUrl;
			return this;
		}

		/// <summary>
		/// Sets the allow vm.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidAllowVm">Android allow vm.</param>
		public PropertyBuilder AndroidAllowVm(bool androidAllowVm)
		{
			this.androidAllowVm = androidAllowVm;
			return this;
		}

		/// <summary>
		/// Sets the android gcm sender identifier.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidGcmSenderId">Android gcm sender identifier.</param>
		public PropertyBuilder AndroidGcmSenderId(string androidGcmSenderId)
		{
			this.androidGcmSenderId = androidGcmSenderId;
			return this;
		}

		/// <summary>
		/// Sets the android market.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidMarket">Android market.</param>
		public PropertyBuilder AndroidMarket(Constants.Android.Market androidMarket)
		{
			this.androidMarket = androidMarket;
			return this;
		}

		/// <summary>
		/// Sets the android tstore application identifier.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidTstoreApplicationId">Android tstore application identifier.</param>
		public PropertyBuilder AndroidTstoreApplicationId(string androidTstoreApplicationId)
		{
			this.androidTstoreApplicationId = androidTstoreApplicationId;
			return this;
		}

		/// <summary>
		/// Sets the android onestore application identifier.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidOnestoreApplicationId">Android onestore application identifier.</param>
		public PropertyBuilder AndroidOnestoreApplicationId(string androidOnestoreApplicationId)
		{
			this.androidOnestoreApplicationId = androidOnestoreApplicationId;
			return this;
		}

		/// <summary>
		/// Sets the android olleh application identifier.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidOllehApplicationId">Android olleh application identifier.</param>
		public PropertyBuilder AndroidOllehApplicationId(string androidOllehApplicationId)
		{
			this.androidOllehApplicationId = androidOllehApplicationId;
			return this;
		}

		/// <summary>
		/// Sets the android oz application identifier.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidOzApplicationId">Android oz application identifier.</param>
		public PropertyBuilder AndroidOzApplicationId(string androidOzApplicationId)
		{
			this.androidOzApplicationId = androidOzApplicationId;
			return this;
		}

		/// <summary>
		/// Sets the screen orientation.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="orientation">Orientation.</param>
		public PropertyBuilder AndroidScreenOrientation(Constants.Android.ScreenOrientation orientation)
		{
			androidScreenOrientation = orientation;
			return this;
		}

		/// <summary>
		/// Sets the csboard orientation.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="orientation">Orientation.</param>
		public PropertyBuilder AndroidCsboardOrientation(Constants.Android.ScreenOrientation orientation)
		{
			androidCsboardOrientation = orientation;
			return this;
		}

		/// <summary>
		/// Sets the android use imei.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="androidUseImei">If set to <c>true</c> android use imei.</param>
		public PropertyBuilder AndroidUseImei(bool androidUseImei)
		{
			this.androidUseImei = androidUseImei;
			return this;
		}

		/// <summary>
		/// Sets the iOS purchase version.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="purchaseVersion">Purchase version.</param>
		public PropertyBuilder iOSPurchaseVersion(Constants.iOS.PurchaseVersion purchaseVersion)
		{
			iosPurchaseVersion = purchaseVersion;
			return this;
		}

		/// <summary>
		/// Sets the ios screen orientation.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="orientation">Orientation.</param>
		public PropertyBuilder iOSScreenOrientation(Constants.iOS.SupportedScreenOrientation orientation)
		{
			iosScreenOrientation = orientation;
			return this;
		}

		/// <summary>
		/// Sets the ios csboard orientation.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="orientation">Orientation.</param>
		public PropertyBuilder iOSCsboardOrientation(Constants.iOS.SupportedScreenOrientation orientation)
		{
			iosCsboardOrientation = orientation;
			return this;
		}

		/// <summary>
		/// Sets the wsa app version.
		/// </summary>
		/// <returns>The <see cref="SelleDor.Unity.PropertyBuilder"/> instance.</returns>
		/// <param name="wsaAppVersion">Wsa app version.</param>
		public PropertyBuilder WsaAppVersion(string wsaAppVersion)
		{
			this.wsaAppVersion = wsaAppVersion;
			return this;
		}

		/// <summary>
		/// Builds the property dictionary.
		/// </summary>
		IDictionary<string, object> Build()
		{
			// Every key is added at most once. Dictionary.Add throws on a repeated key, so a new
			// option needs a key that isn't already used in this method.
			var dict = new Dictionary<string, object>();

			// Written unconditionally. A null key or secret is passed through as null rather than
			// omitted.
			dict.Add("app_id", appId);
			dict.Add("app_key", appKey);
			dict.Add("app_secret", appSecret);

			if (displaySdkVersion.HasValue)
			{
				// A nullable bool that has a value boxes as a plain bool, so the dictionary holds
				// true or false and never a Nullable wrapper.
				dict.Add("display_sdk_version", displaySdkVersion);
			}

			if (requestTimeout.HasValue)
			{
				dict.Add("request_timeout", requestTimeout);
			}

			if (requireAgeVerification.HasValue)
			{
				dict.Add("require_age_verification", requireAgeVerification);
			}

			if (enableCameraGalleryProfile.HasValue)
			{
				dict.Add("enable_camera_gallery_profile", enableCameraGalleryProfile);
			}

			if (allowOldPolicy.HasValue)
			{
				// Some keys differ from their field names (old_policy, allow_vm, use_imei). The
				// key is what the receiving side reads, so renaming a field must not change its
				// key.
				dict.Add("old_policy", allowOldPolicy);
			}

			if (shareUdid.HasValue)
			{
				dict.Add("share_udid", shareUdid);
			}

			if (useAnalytics.HasValue)
			{
				dict.Add("use_analytics", useAnalytics);
			}

			// Enums are sent as their underlying int, so a member whose value is 2 goes out as 2,
			// not as its name. Reordering or renumbering enum members changes what is sent.
			dict.Add("target_server", (int)targetServer);
			dict.Add("log_level", (int)logLevel);

			if (useRetryUnfinishedPurchaseOnLogin.HasValue)
			{
				// "onlogin" has no underscore, unlike the field name. The key must stay exactly as
				// written here.
				dict.Add("use_retry_unfinished_purchase_onlogin", useRetryUnfinishedPurchaseOnLogin);
			}

			if (!string.IsNullOrEmpty(extraSessionInfo))
			{
				dict.Add("extra_session_info", extraSessionInfo);
			}

			if (!string.IsNullOrEmpty(externalPlatformSessionId))
			{
				dict.Add("external_platform_session_id", externalPlatformSessionId);
			}

			// NONE marks "no external platform", so in that case the code is omitted rather than
			// sent.
			if (externalPlatformCode != Constants.PlatformCode.NONE)
			{
				dict.Add("external_platform_code", (int)externalPlatformCode);
			}

			if (!string.IsNullOrEmpty(externalAccessToken))
			{
				dict.Add("external_access_token", externalAccessToken);
			}

			if (!string.IsNullOrEmpty(externalNickname))
			{
				dict.Add("external_nickname", externalNickname);
			}

			if (!string.IsNullOrEmpty(externalProfileImgUrl))
			{
				dict.Add("external_profile_img_url", externalProfileImgUrl);
			}

			if (androidAllowVm.HasValue)
			{
				dict.Add("allow_vm", androidAllowVm);
			}

			if (!string.IsNullOrEmpty(androidGcmSenderId))
			{
				dict.Add("android_gcm_sender_id", androidGcmSenderId);
			}

			// Market, both orientations and the iOS values are always emitted. When no setter was
			// called, they carry the enum's zero value.
			dict.Add("android_target_market", (int)androidMarket);

			if (!string.IsNullOrEmpty(androidTstoreApplicationId))
			{
				dict.Add("android_tstore_application_id", androidTstoreApplicationId);
			}

			if (!string.IsNullOrEmpty(androidOnestoreApplicationId))
			{
				dict.Add("android_onestore_application_id", androidOnestoreApplicationId);
			}

			if (!string.IsNullOrEmpty(androidOllehApplicationId))
			{
				dict.Add("android_olleh_application_id", androidOllehApplicationId);
			}

			if (!string.IsNullOrEmpty(androidOzApplicationId))
			{
				dict.Add("android_oz_application_id", androidOzApplicationId);
			}

			dict.Add("android_screen_orientation", (int)androidScreenOrientation);
			dict.Add("android_csboard_orientation", (int)androidCsboardOrientation);

			if (androidUseImei.HasValue)
			{
				dict.Add("use_imei", androidUseImei);
			}

			dict.Add("ios_purchase_version", (int)iosPurchaseVersion);
			dict.Add("ios_screen_orientation", (int)iosScreenOrientation);
			dict.Add("ios_csboard_orientation", (int)iosCsboardOrientation);

			if (!string.IsNullOrEmpty(wsaAppVersion))
			{
				dict.Add("wsa_app_version", wsaAppVersion);
			}

			// A fresh dictionary is built on every call, so ToJSON can run repeatedly and always
			// reflects the latest setter values.
			return dict;
		}

		/// <summary>
		/// Converts the properties to JSON.
		/// </summary>
		/// <returns>The JSON.</returns>
		public string ToJSON()
		{
			// Build has no access modifier and so is private; this method is the only way the
			// collected options leave the builder.
			return JSON.ToJson(Build());
		}
	}
}
