using UnityEngine;
using System;
using System.Collections.Generic;
using TELNELIN.Model;
using TELNELIN.Api;
using wfHttps;

namespace TELNELIN
{
	/// <summary>
	/// Owns the OAuth token. On start it loads the saved token or creates a new one, then refreshes
	/// it on a timer shortly before it expires.
	/// </summary>
	public class TokenInfo 
	{
		#region Constants

		const string kRefreshMessage = "Descendants_TokenInfo_RefreshOnMainThread";
		public const string kBearerTokenKey = "accessToken";
		public const string kRefreshTokenKey = "refreshToken";
		public const string kExpirationKey = "tokenExpiration";
		public const string kTokenVersionKey = "tokenVersion";
        public const int kCurrentTokenVersion = 1;
		const string kClientId = "YOUR_CLIENT_ID";

		#endregion

		#region Variables

		const string ClientCredentials = "ClientCredentials";

		/// <summary>
		/// Determines whether the api can be used yet.
		/// </summary>
		public bool isReady=false;
		#endregion

		#region Properties

		/// <summary>
		/// Gets the api.
		/// </summary>
		/// <value>The token api.</value>
		Oauth2Api api
		{
			get{return TELNELINGateway.instance.oauth2Api;}
		}

		/// <summary>
		/// Gets or sets the token details.
		/// </summary>
		/// <value>The token details.</value>
		public Token token{get;private set;}
		private bool needsToRegister;

        public bool isNewToken { get; private set; }

		private string kSaveGameKey { get { return TELNELINGateway.instance.kSaveGameKey; } }

		#endregion

		#region Token Info processing

        /// <summary>
        /// A create request passes the device id and an empty refresh token; a refresh request
        /// passes an empty device id and the stored refresh token.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, object> GetTokenRequest(string deviceId, string refreshToken)
		{
			return new System.Collections.Generic.Dictionary<string, object> ()
				{
					{ "grantType", ClientCredentials },
					{ "clientId", kClientId },
					{ "clientSecret", kClientId },
					{ "deviceId", deviceId}, 
					{ kRefreshTokenKey, refreshToken }
				};
		}
		/// <summary>
		/// Creates a new token event.
		/// </summary>
		void Create()
		{
            isNewToken = true;
			// A new token is bound to this device's Unity unique identifier.
			var deviceId = SystemInfo.deviceUniqueIdentifier;
			var tokenRequest = GetTokenRequest(deviceId, string.Empty);
			api.createToken(
				tokenRequest,
				TokenReceived,
				TokenError);
		}

		/// <summary>
		/// Create a Refresh token event.
		/// </summary>
		void Refresh()
		{
            isNewToken = false;
			
			// The refresh token is stored encrypted and must be decrypted before it is sent.
			string encryptedValue = SaveManager.Load<string>(kRefreshTokenKey, kSaveGameKey);
			string refreshToken = SecureStorage.DecryptString(encryptedValue);
			
			var tokenRequest = GetTokenRequest(string.Empty, refreshToken);
			api.createToken(
				tokenRequest,
				TokenReceived,
				TokenError);
		}

		/// <summary>
		/// Processes and receives the token.
		/// </summary>
		/// <param name="t">T.</param>
		void TokenReceived(Token t)
		{

			token = t;
			// While the device still has to register, isReady stays false and saving waits until
			// registration succeeds.
			if (!needsToRegister)
				isReady = true;
			
			if (needsToRegister)
				TELNELINGateway.instance.RegisterDevice(DeviceRegistrationSuccess, DeviceRegistrationFailure);
			else
				SaveOnMainThread();
				
			// Every received token queues the refresh message, which schedules the next refresh
			// from this token's expiry.
			MessageCenter.QueueMessage(new Message(kRefreshMessage));
		}

		void DeviceRegistrationFailure (wfHttpsException obj)
		{
			Debug.LogError("Device registration error: "+obj.ToString()+"\n"+obj.Response.StatusCode);
			// The popup's OK button retries registration with the same handlers, so it keeps
			// retrying until it succeeds.
			GenericMessagePopup.instance.QueueMessage("Device registration error: "+obj.ToString()+"\n"+obj.Response.StatusCode, "OK",()=>{TELNELINGateway.instance.RegisterDevice(DeviceRegistrationSuccess, DeviceRegistrationFailure);});
		}

		void DeviceRegistrationSuccess (Device obj)
		{
			needsToRegister = false;
			isReady = true;
			SaveOnMainThread();
		}

		void CreateRefreshTimer(Message m)
		{
			// Make the refresh expire 5% early.
			var seconds = (float)(token.expiresAt - DateTime.Now).TotalSeconds;
			var t = Timer.CreateTimer(seconds * 0.95f, Refresh);
			Timer.DontDestroyOnLoad(t);
		}

		/// <summary>
		/// Loads the token from save data.  Refreshes if token has expired.
		/// </summary>
		void Load()
		{
            isNewToken = false;

			var expiration = SaveManager.Load<DateTime>(kExpirationKey, kSaveGameKey);
			// An expired saved token is refreshed with the saved refresh token and is not rebuilt
			// from storage.
			if (expiration < DateTime.Now)
			{
				Refresh();
				return;
			}
			
			// If any saved part fails to load or decrypt, a new token is created instead.
			try 
			{
				var encryptedRefreshToken = SaveManager.Load<string>(kRefreshTokenKey, kSaveGameKey);
				var refreshToken = SecureStorage.DecryptString(encryptedRefreshToken);
				
				var encryptedValue = SaveManager.Load<string>(kBearerTokenKey, kSaveGameKey);
				var accessToken = SecureStorage.DecryptString(encryptedValue);
				
				var tokenData = new Dictionary<string, object> ()
				{
					{kBearerTokenKey, accessToken},
					{"expiresAt", expiration},
					{kRefreshTokenKey, refreshToken}
				};
				// The token is rebuilt from storage with the same key names that Save writes.
				token = (Token)tokenData;
				
				isReady = true;
				MessageCenter.QueueMessage(new Message(kRefreshMessage));
			} catch {
				Create();
			}
		}

		void TokenError(wfHttpsException ex)
		{
			Debug.LogError("Token error: "+ex.ToString());
			// The popup's OK button requests a new token with the same handlers, so it keeps
			// retrying until a token is received.
			GenericMessagePopup.instance.QueueMessage("Token error: "+ex.ToString(), "OK",()=>{Create();});
		}
 
		/// <summary>
		/// Make sure we have all the parts needed to interact with token info.
		/// </summary>
		/// <returns><c>true</c> if this instance can load; otherwise, <c>false</c>.</returns>
		bool CanLoad()
		{
			var hasAccessToken = SaveManager.HasData(kBearerTokenKey, kSaveGameKey);
			var hasVersion = SaveManager.HasData(kTokenVersionKey, kSaveGameKey);
			if (hasAccessToken && hasVersion)
			{
				var version = SaveManager.Load<int>(kTokenVersionKey, kSaveGameKey);
				return (version == kCurrentTokenVersion);
			}
			return false;
		}

		bool NeedsToRegisterDevice()
		{
			var hasAccessToken = SaveManager.HasData(kBearerTokenKey, kSaveGameKey);
			var hasVersion = SaveManager.HasData(kTokenVersionKey, kSaveGameKey);
			var uuid = PlayerInfo.GetPlayerUUIDFromSave();
			
			// An access token saved without a version, together with a known player uuid, means
			// the device still has to register once the token arrives.
			return (hasAccessToken && !hasVersion && !string.IsNullOrEmpty(uuid));
		}

		public void SaveOnMainThread()
		{
			
			// The listener is added for each call and removed after one save, so Save runs when
			// the message center handles the message and not on the caller's thread.
			MessageCenter.AddListener("TokenInfo_SaveOnMainThread", 
		           MessageSave);
			var m = new Message("TokenInfo_SaveOnMainThread");
			MessageCenter.QueueMessage(m);
			
		}
		public void MessageSave(Message m)
		{
			Save();
			MessageCenter.RemoveListener("TokenInfo_SaveOnMainThread",MessageSave);
		}

		/// <summary>
		/// Saves the Token info so that it doesn't have to be refreshed during the next app start.
		/// </summary>
		public void Save()
		{
			// Nothing is written until the token is ready. The version is written last, and
			// CanLoad needs it, so an interrupted save does not count as a loadable token.
			if (isReady)
			{
				SaveManager.Save(kExpirationKey, token.expiresAt, kSaveGameKey);
				Debug.Log("Saving token and refresh token");
				SaveManager.Save(kRefreshTokenKey, SecureStorage.EncryptString(token.refreshToken.ToString()), kSaveGameKey);
				SaveManager.Save(kBearerTokenKey, SecureStorage.EncryptString(token.accessToken.ToString()), kSaveGameKey);
				SaveManager.Save(kTokenVersionKey, kCurrentTokenVersion, kSaveGameKey);
			}
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public void Initialize()
		{
			// Listen before Load or Create runs, so the first refresh message is not missed.
			MessageCenter.AddListener(kRefreshMessage, CreateRefreshTimer);
			needsToRegister = NeedsToRegisterDevice();
			
			if (CanLoad())
				Load();
			else
				Create();
		}
		#endregion
		
		#region Unity Debugging

		public void DrawDebug()
		{
			var label = string.Format("Authenticating new token: {0}",isNewToken);
			if (isReady)
				label = string.Format("Token: {0}", token.accessToken);
			GUILayout.Label(label);
		}
		#endregion
	}
}
