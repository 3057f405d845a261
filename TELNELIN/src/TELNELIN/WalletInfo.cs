/*
 * Keeps the player's server-side wallet in step with the local Wallet singleton. Initialize either
 * fetches the player's wallet when a wallet ID is already saved, or creates a new one from the
 * local values. It only builds a local wallet when the API host is disabled. Received wallets set
 * isReady and queue messages for the rest of the game. After a create succeeds, a one-shot
 * Save_Wallet_UUID message persists the uuid. PushUpdatedWallet merges local values into the last
 * server wallet and sends an update, and a Descendants_RefreshWallet message re-downloads the
 * wallet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using wfHttps;
using TELNELIN.Model;
using TELNELIN.Api;

namespace  TELNELIN
{
	public class WalletInfo  
	{
		#region Constants

		public const string kWalletIDKey = "walletID";

		#endregion

		#region Variables

		public bool isReady; 
		Player m_player;	
		PlayersApi m_playerApi;
		#endregion
		
		#region Properties
		
		WalletsApi api
		{
			get	{ return TELNELINGateway.instance.walletApi; }
		}

		//this is used to HOST the specific walletID		
		public TELNELIN.Model.Wallet wallet
		{
			get;
			private set;
		}


		//This is used to SEND the internal wallet details..
		private TELNELIN.Model.Wallet GetUpdatedWallet(bool useNewWallet = false)
		{
			// Starts from the current wallet's serialized fields, or an empty dictionary when
			// useNewWallet is set. It then overwrites the ten progress and currency keys from
			// Wallet.instance. It returns null if Wallet.instance is missing, or if there is no
			// wallet yet and useNewWallet is not set.
			if (Wallet.instance == null)
			{
				Debug.LogError("Wallet not initialized!");
				return null;
			}

			Dictionary<string, object> walletDict;
			if (useNewWallet)
				walletDict = new Dictionary<string, object>();
			else
			{
				if (wallet == null)
				{
					Debug.LogError("WalletInfo is null! This is normal if you're aborting during startup.");
					return null;
				}
				
				walletDict = wallet.Serialize();
			}
			walletDict["experience"] = Wallet.instance.Experience;
			walletDict["softCurrency"] = Wallet.instance.Cash;
			walletDict["hardCurrency"] = Wallet.instance.Gems;
			walletDict["energy"] = Wallet.instance.Energy;
			walletDict["nextEnergyAt"] = Wallet.instance.GetTimeOfNextEnergy();
			walletDict["spirit"] = Wallet.instance.Spirit;
			// The rank enums are cast to int, so the dictionary holds their numeric values.
			walletDict["spiritRank"] = (int)Wallet.instance.spiritRank;
			walletDict["highestSpiritRankAchieved"] = (int)Wallet.instance.highestSpiritRankAchieved;
			walletDict["clothingSpirit"] = Wallet.instance.ClothingSpirit;
			walletDict["clothingSocial"] = Wallet.instance.ClothingSocial;

			TELNELIN.Model.Wallet result = (TELNELIN.Model.Wallet)walletDict;
			return result;
		}


        public string name
        {
            private get;
            set;
        }

		string kSaveGameKey
		{
			get { return TELNELINGateway.instance.kSaveGameKey; }
		}
		#endregion

		#region Wallet Info processing

		public void Initialize(Player player, PlayersApi playerAPI)
		{
			m_player = player;
			m_playerApi = playerAPI;


			// In this case no request is made and the refresh listener is never added.
			if (TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled)
			{
				//Do nothing but give a new wallet populated with the spirit information.
				wallet = GetUpdatedWallet(useNewWallet: true);
				return;
			}

			if (CanLoad())
				Load(player, playerAPI);
			else
			{
				// The listener is added before Create. This lets the Save_Wallet_UUID message that
				// WalletReceived queues reach Save, which then removes it.
				MessageCenter.AddListener("Save_Wallet_UUID", Save);
				Create(player, playerAPI);
			}
			MessageCenter.AddListener("Descendants_RefreshWallet", Refresh);
		}


		public void PushUpdatedWallet()
		{
			var updatedWallet = GetUpdatedWallet();
			Push (updatedWallet);
		}
		public void Create(Player player, PlayersApi playerAPI)
		{
			var createdWallet = GetUpdatedWallet(useNewWallet: true);
			// A success goes through WalletReceived; a failure falls back to fetching the wallet
			// in CreateWalletError.
			playerAPI.createPlayerWallet(player.uuid, createdWallet, WalletReceived, CreateWalletError, null, TELNELINGateway.instance.GetHeader());	
		}

		/// <summary>
		/// Unlike WalletReceived, this does not queue Save_Wallet_UUID. It broadcasts the
		/// downloaded wallet in a Hashtable under "wallet".
		/// </summary>
		void InitialWalletRecieved(TELNELIN.Model.Wallet p)
		{
			wallet = p;
			isReady = true;
			
			MessageCenter.QueueMessage(new Message("Wallet Downloaded", new Hashtable(){{"wallet",p}}));
			MessageCenter.QueueMessage (new Message("Descendants_Networking_ItemInitialized"));
		}

		/// <summary>
		/// Also the success handler for updateWallet in Push, so each push queues Save_Wallet_UUID
		/// and the initialized message again.
		/// </summary>
		void WalletReceived(TELNELIN.Model.Wallet p)
		{
			wallet = p;
			isReady = true;


			MessageCenter.QueueMessage(new Message("Save_Wallet_UUID"));
			MessageCenter.QueueMessage (new Message("Descendants_Networking_ItemInitialized"));
		}

		void WalletError(wfHttpsException ex)
		{
			string msg = string.Format("Issue Creating Wallet.\nError Code: {0}", ex.StatusCode);
			GenericMessagePopup.instance.QueueMessage(msg, "OK");
		}
		
		void CreateWalletError(wfHttpsException ex)
		{
			//Try to get the wallet in case it was created in a previous API call.
			m_playerApi.getPlayerWallet(m_player.uuid, InitialWalletRecieved, WalletError, null, TELNELINGateway.instance.GetHeader());

		}


		bool CanLoad()
		{
			// The saved wallet ID is the only check; its value is not validated here.
			var hasWalletId = SaveManager.HasData(kWalletIDKey, kSaveGameKey);
			return hasWalletId;
		}
		void Push(TELNELIN.Model.Wallet wallet)
		{
			// Also skips when GetUpdatedWallet returned null.
			if (TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled || wallet == null)
				return;

			var walletId = wallet.uuid;
			api.updateWallet(walletId, wallet, WalletReceived, WalletError, null, TELNELINGateway.instance.GetHeader());
		}
		void Load(Player player, PlayersApi playerAPI)
		{        
			string walletId = SaveManager.Load<string>(kWalletIDKey, kSaveGameKey);
		    playerAPI.getPlayerWallet (player.uuid, InitialWalletRecieved, WalletError, null, TELNELINGateway.instance.GetHeader());
		}

		void Refresh(Message m = null)
		{        
			string walletId = SaveManager.Load<string>(kWalletIDKey, kSaveGameKey);
		    // Uses the gateway's playersApi and playerInfo UUID rather than the fields stored by
		    // Initialize.
		    TELNELINGateway.instance.playersApi.getPlayerWallet (TELNELINGateway.instance.playerInfo.UUID, RefreshWalletReceived, RefreshedWalletError, null, TELNELINGateway.instance.GetHeader());
		}
		void RefreshWalletReceived(TELNELIN.Model.Wallet p)
		{
			// Replaces the wallet without touching isReady. The broadcast adds refreshed=true so
			// listeners can tell it apart from the initial download.
			wallet = p;
			
            Message msg = new Message("Wallet Downloaded", new Hashtable(){{"wallet",p}});
            msg.AddParameter("refreshed", true);
            MessageCenter.QueueMessage(msg);
		}
		
		void RefreshedWalletError(wfHttpsException ex)
		{
			string msg = string.Format("Issue refreshing Wallet: {0}", ex.StatusCode);
			// The OK button retries the refresh, and it can repeat until a request succeeds.
			GenericMessagePopup.instance.QueueMessage(msg+"\nTry Again.", "OK", () => Refresh());
		}

		/// <summary>
		/// Saves the Wallet info so that it doesn't have to be refreshed during the next app start.
		/// </summary>
		public void Save(Message m=null)
		{
			// Only a non-null m, meaning a call made through the message, removes the listener.
			// Direct calls leave it registered.
			if (isReady)
				SaveManager.Save(kWalletIDKey, wallet.uuid, kSaveGameKey);
			if (m != null)
				MessageCenter.RemoveListener("Save_Wallet_UUID",Save);
		}
		#endregion
		
		#region Unity Debugging
		
		public void DrawDebug()
		{
			string msg = string.Format("No wallet information yet.");
			if (isReady)
				msg = string.Format(string.Format("Wallet: {0}", wallet.uuid));
			GUILayout.Label(msg);
		}
		#endregion
	}
}
