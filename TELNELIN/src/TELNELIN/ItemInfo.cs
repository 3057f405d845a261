/*
 * Tracks which of 1500 item slots are locked for the current player, loading the unlocked set from
 * the players API and saving it locally. Initialize requests the player's current items, and the
 * success callback collects them and queues a message. SaveToLocal handles that message: it marks
 * every slot locked, clears those returned, saves the array and reports back to player info.
 * SetLocked unlocks one slot and posts it to the server, and most failures show a retry popup that
 * resends. Initialize must run before SetLocked because it allocates the array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using wfHttps;

namespace TELNELIN
{
	public class ItemInfo
	{
		////////////////////////////////////////////////////////////////
		///	--------------------------------------------------------- /// 
		///		Vars
		///	--------------------------------------------------------- /// 
		////////////////////////////////////////////////////////////////
		private bool[] m_lockedItems;

		/// <summary>
		/// Filled by ReceiveItemsData and read by SaveToLocal to decide which slots to unlock.
		/// </summary>
		private List<Model.CurrentItem> m_itemsList = new List<Model.CurrentItem>();

		private TELNELIN.Api.PlayersApi api
		{
			get { return TELNELINGateway.instance.playersApi; }
		}
		
		public bool isReady
		{ 
			get; 
			private set;
		}


		////////////////////////////////////////////////////////////////
		///	--------------------------------------------------------- /// 
		///		Initialization
		///	--------------------------------------------------------- /// 
		////////////////////////////////////////////////////////////////
		public void Initialize()
		{
			// Allocated before the offline check, so SetLocked can still index it when the API is
			// disabled; entries start false, and valid indices are 0–1499.
			m_lockedItems = new bool[1500];

			// Do nothing for offline mode
			if(TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled)
				return;

			api.getPlayerCurrentItem(TELNELINGateway.instance.playerInfo.UUID, ReceiveItemsData, ReceiveItemsDataError, null, TELNELINGateway.instance.GetHeader());

			MessageCenter.AddListener("Descendants_LocalSaveItemData", SaveToLocal);
			MessageCenter.AddListener("Descendants_ItemInfoUnlock", HandleCreationSuccess);
			MessageCenter.AddListener("Descendants_ItemInfoInitError", HandleInitError);
		}
		
		private void ReceiveItemsData( Model.CurrentItemList itemList )
		{
			// Add all items in list to m_items
			Dictionary<string,object> itemSerial = itemList.Serialize();
			// The cast assumes the "currentItems" entry of the serialized list holds a
			// List<Model.CurrentItem>.
			foreach(Model.CurrentItem item in (List<Model.CurrentItem>)itemSerial["currentItems"])
			{  
				m_itemsList.Add(item);
			}

			Message outputMessage = new Message("Descendants_LocalSaveItemData");
			MessageCenter.QueueMessage(outputMessage);
			
		}

		private void ReceiveItemsDataError( wfHttpsException ex )
		{
			Message outputMessage = new Message("Descendants_ItemInfoInitError");
			MessageCenter.QueueMessage(outputMessage);
		}

		private void HandleInitError(Message m)
		{
			TELNELINGateway.instance.playerInfo.HandleInitResponse(this);
		}

		private void SaveToLocal( Message m )
		{
			// Assume all items are locked
			for(int i = 0; i < m_lockedItems.Length; i ++)
				m_lockedItems[i] = true;
			
			// Unlock any items that were returned
			foreach( Model.CurrentItem item in m_itemsList )
			{
				// For example, an itemId of " 42 " clears slot 42; numeric ids outside 0–1499 are
				// skipped, and a non-numeric id makes int.Parse throw.
				int index = int.Parse(item.itemId.Trim());
				if(index >= 0 && index < 1500)
				{
					m_lockedItems[index] = false;
				}
			}
			
			SaveManager.Save("Player Clothing", m_lockedItems, "savefile");			
			
			TELNELINGateway.instance.playerInfo.HandleInitResponse(this);

			var message = new Message("Descendants_Networking_ItemInitialized");
			MessageCenter.QueueMessage(message);
		}
		
		public void SetLocked( int index, bool locked )
		{
			if(!locked)
			{
				// Only a locked slot sends a request, so repeated unlocks of one index post once,
				// and passing locked = true changes nothing.
				if(m_lockedItems[index])
				{
					m_lockedItems[index] = false;
			
					Dictionary<string,object> data = new Dictionary<string, object>();
					data.Add("uuid", string.Empty);					
					data.Add("itemId", string.Empty + index);
					data.Add("status", string.Empty);									
					data.Add("createdAt", System.DateTime.UtcNow);
					data.Add("updatedAt", System.DateTime.UtcNow);
					Model.CurrentItem item = data;
					// The index is captured in the error lambda so a retry knows which slot to
					// resend.
					api.createPlayerCurrentItem(TELNELINGateway.instance.playerInfo.UUID, item, ReceiveItemCreation, ex => ItemCreationError(ex, index), null, TELNELINGateway.instance.GetHeader());
				}
			}
		}

		private void ReceiveItemCreation( Model.CurrentItem item )
		{
			Dictionary<string,object> itemData = item.Serialize();
			
			Message outputMessage = new Message("Descendants_ItemInfoUnlock");
			outputMessage.AddParameter("index", item.itemId);
			MessageCenter.QueueMessage(outputMessage);
		}

		private void ItemCreationError( wfHttpsException ex, int index )
		{
			// Errors whose description contains "400" get no popup, and the slot stays unlocked
			// locally.
			if(!ex.Description.Contains("400"))
			{
			GenericMessagePopup.instance.QueueMessage("Cannot connect to the network.  Press 'OK' to try again.", "OK", 
			                                          () => HandleCreationError(index));			
        	}
		}
		
		private void HandleCreationSuccess(Message m)
		{
			// Set only after a creation succeeds, not after the initial load.
			isReady = true;
		}
		
		private void HandleCreationError(int idx)
		{
			// Relocking first lets SetLocked pass its locked check and send the request again.
			m_lockedItems[idx] = true;
			
			SetLocked(idx, false);
		}		
	}
}
