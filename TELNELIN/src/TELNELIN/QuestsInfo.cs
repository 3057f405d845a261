/*
 * Keeps the player's quest list record, made of five quest slots, and the full list of the
 * player's quests in step with the server. Initialize loads the list by its saved UUID or creates
 * a default one, and it separately fetches every quest. isReady turns true only when that second
 * fetch arrives. Changes are batched: UpdateQuest and UpdateQuestList only stash data, and
 * PushUpdates sends it. Replies are passed on as queued messages, and failures during start-up
 * hand a retry action to playerInfo through HandleInitError.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Model;
using UnityEngine;
using wfHttps;

namespace TELNELIN
{
    public class QuestsInfo
    {
        public const string kQuestListUUIDKey = "questListUUID";

        private QuestList m_currentQuestList;
        private List<Quest> m_completeQuestList;
        /// <summary>
        /// Retry chosen by ReceiveQuestListError, handed to playerInfo by HandleInitError and then
        /// cleared.
        /// </summary>
        private Action m_errorHandler;
        /// <summary>
        /// Pending quest list change set by UpdateQuestList. It is null when nothing is waiting.
        /// </summary>
        private QuestList m_questListToUpdate;
        /// <summary>
        /// Last quest list sent by PushUpdates. It lets PushUpdates skip pushes whose five slots
        /// have not changed.
        /// </summary>
        private QuestList m_questListLastUpdated;
        /// <summary>
        /// Pending quest changes keyed by quest uuid. A later UpdateQuest for the same uuid
        /// replaces the earlier data.
        /// </summary>
        private Dictionary<string, Quest> m_questsToUpdate = new Dictionary<string, Quest>();

        private TELNELIN.Api.PlayersApi m_playerApi
        {
            get { return TELNELINGateway.instance.playersApi; }
        }

        private TELNELIN.Api.QuestsApi m_questApi
        {
            get { return TELNELINGateway.instance.questsApi; }
        }

        private TELNELIN.Api.QuestlistsApi m_questsListApi
        {
            get { return TELNELINGateway.instance.questListApi; }
        }

        private string kSaveGameKey
        {
            get { return TELNELINGateway.instance.kSaveGameKey; }
        }

        public bool isReady
        {
            get;
            private set;
        }

        public void Initialize()
        {
            if (TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled)
            {
                return;
            }

            if (CanLoad())
            {
                Load();
            }
            else
            {
                CreateQuestList();
            }

            // Runs whether the list was loaded or created, so two separate requests are issued and
            // each reports to playerInfo on its own.
            RequestCompleteQuestList();
            MessageCenter.AddListener("Descendants_QuestInfoData", SaveToLocal);
            MessageCenter.AddListener("Descendants_QuestInitError", HandleInitError);

            // The baseline is the all-empty default, so the first push counts as a change whenever
            // any slot holds a non-empty value.
            m_questListLastUpdated = GetDefaultQuestList();// save the default as the last pushed version ql
        }

        private bool CanLoad()
        {
            return SaveManager.HasData(kQuestListUUIDKey, kSaveGameKey);
        }

        private void Load()
        {
            string uuid = SaveManager.Load<string>(kQuestListUUIDKey, kSaveGameKey);
            m_questsListApi.getQuestList(uuid, ReceiveQuestList, ReceiveQuestListError, null, TELNELINGateway.instance.GetHeader());
        }

        private void UpdateQuestList(QuestList ql)
        {
            // Addressed by the current list's uuid, so a list must already have been received. The
            // reply goes through ReceiveQuestList and ReceiveQuestListError, just like the initial
            // load.
            m_questsListApi.updateQuestList(m_currentQuestList.uuid, ql, ReceiveQuestList, ReceiveQuestListError, null, TELNELINGateway.instance.GetHeader());
        }

        /// <summary>
        /// Every successful quest list reply comes here, including updates pushed later. Each one
        /// therefore re-saves the UUID and reports to playerInfo again via SaveToLocal.
        /// </summary>
        private void ReceiveQuestList(QuestList ql)
        {
            m_currentQuestList = ql;

            Message m = new Message("Descendants_QuestInfoData");
            MessageCenter.QueueMessage(m);

            m = new Message("Descendants_Networking_ItemInitialized");
            MessageCenter.QueueMessage(m);
        }

        private void ReceiveQuestListError(wfHttpsException ex)
        {
            // A description containing "404" is treated as a missing list, so the retry creates a
            // new one. Any other error retries by fetching the list through the player's UUID.
            if (ex.Description.Contains("404"))
            {
                m_errorHandler = RetryCreateQuestList;
            }
            else
            {
                m_errorHandler = RetryGetQuestList;
            }

            Message m = new Message("Descendants_QuestInitError");
            MessageCenter.QueueMessage(m);
        }

        private void CreateQuestList()
        {
            m_playerApi.createPlayerQuestList(TELNELINGateway.instance.playerInfo.UUID, GetDefaultQuestList(), ReceiveQuestList, ReceiveQuestListError, null, TELNELINGateway.instance.GetHeader());
        }

        private void RetryCreateQuestList()
        {
            TELNELINGateway.instance.playerInfo.AddToResponseList(this);
            CreateQuestList();
        }

        private void RetryGetQuestList()
        {
            TELNELINGateway.instance.playerInfo.AddToResponseList(this);
            m_playerApi.getPlayerQuestList(TELNELINGateway.instance.playerInfo.UUID, ReceiveQuestList, ReceiveQuestListError, null, TELNELINGateway.instance.GetHeader());
        }

        private void HandleInitError(Message m)
        {
            TELNELINGateway.instance.playerInfo.HandleInitResponse(this, m_errorHandler);
            m_errorHandler = null;
        }

        private void SaveToLocal(Message m)
        {
            // Storing the uuid lets the next Initialize take the Load path.
            SaveManager.Save(kQuestListUUIDKey, m_currentQuestList.uuid, kSaveGameKey);
            TELNELINGateway.instance.playerInfo.HandleInitResponse(this, null);
        }

        public static QuestList GetDefaultQuestList()
        {
            return (QuestList)new Dictionary<string, object>()
            {                
                { "questOne", string.Empty },
                { "questTwo", string.Empty },
                { "questThree", string.Empty },
                { "questFour", string.Empty },
                { "questFive", string.Empty },
                { "createdAt", System.DateTime.UtcNow },
                { "updatedAt", System.DateTime.UtcNow },
            };
        }

        private void CreateQuest(Quest quest)
        {
            m_playerApi.createPlayerQuest(TELNELINGateway.instance.playerInfo.UUID, quest, ReceiveCreateQuest, ReceiveQuestCreateFail, null, TELNELINGateway.instance.GetHeader());
        }

        private void ReceiveCreateQuest(Quest quest)
        {
            Message m = new Message("Descendants_CreateQuest");
            // Listeners receive the created quest's uuid together with its key.
            m.AddParameter("uuid", quest.uuid);
            m.AddParameter("key", quest.questKey);
            MessageCenter.QueueMessage(m);
        }

        private void ReceiveQuestCreateFail(wfHttpsException ex)
        {
            GenericMessagePopup.instance.QueueMessage("Server error creating a quest.", "OK");
        }

        private void ReceiveUpdateQuest(Quest quest)
        {
            Message m = new Message("Descendants_UpdateQuest");
            m.AddParameter("quest", quest);
            MessageCenter.QueueMessage(m);
        }

        private void ReceiveUpdateQuestFail(wfHttpsException ex)
        {
            GenericMessagePopup.instance.DisplayMessage("Server error updating a quest.", "OK");
        }

        /// <summary>
        /// All timestamps are set to now, and status and task completion start as empty strings.
        /// </summary>
        public static Quest GetDefaultQuest(string questKey = "")
        {
            return (Quest)new Dictionary<string, object>()
            {
                { "questKey", questKey },
                { "questStatus", string.Empty },
                { "taskCompletion", string.Empty },
                { "startedAt", System.DateTime.UtcNow },
                { "createdAt", System.DateTime.UtcNow },
                { "updatedAt", System.DateTime.UtcNow },
                { "startedLastTaskAt", System.DateTime.UtcNow },
            };
        }

        private void RequestCompleteQuestList()
        {
            m_playerApi.getPlayerQuest(TELNELINGateway.instance.playerInfo.UUID, ReceiveCompleteQuestList, ReceiveCompleteQuestListFail, null, TELNELINGateway.instance.GetHeader());
        }

        /// <summary>
        /// Quests are appended to whatever the list already holds. The "quests" entry of the
        /// serialized list must be a List&lt;Quest&gt;.
        /// </summary>
        private void ReceiveCompleteQuestList(QuestBaseList questList)
        {
            // ** ensure initialized
            if (m_completeQuestList == null)
                m_completeQuestList = new List<Quest>();

            // ** back port from API class to internal desired player data structure
            Dictionary<string, object> qb = questList.Serialize();

            foreach (Quest quest in (List<Quest>)qb["quests"])
            {
                m_completeQuestList.Add(quest);
            }

            isReady = true;
            MessageCenter.QueueMessage(new Message("Descendants_QuestInfoLoaded"));
            MessageCenter.QueueMessage(new Message("Descendants_Networking_ItemInitialized"));
        }

        private void ReceiveCompleteQuestListFail(wfHttpsException ex)
        {
            Debug.LogError("Failed to load complete quest list: " + ex.Description);
            // Hands the re-request to playerInfo as the retry action.
            TELNELINGateway.instance.playerInfo.HandleInitResponse(this, RequestCompleteQuestList);
        }

        public void StartQuest(string questKey)
        {
            Quest q = GetDefaultQuest(questKey);
            CreateQuest(q);
        }

        public void UpdateQuest(string uuid, Dictionary<string, object> questData)
        {
            if (!m_questsToUpdate.ContainsKey(uuid))
            {
                m_questsToUpdate.Add(uuid, (Quest)questData);
            }
            else
            {
                m_questsToUpdate[uuid] = (Quest)questData;
            }
        }

        public QuestList GetCurrentQuestList()
        {
            return m_currentQuestList;
        }

        public void UpdateQuestList(Dictionary<string, object> qlData)
        {
            // Add throws if qlData already has "updatedAt", so callers must pass data without that
            // key. The caller's dictionary is changed as well.
            qlData.Add("updatedAt", System.DateTime.UtcNow);
            m_questListToUpdate = (QuestList)qlData;
        }

        public List<Quest> GetCompleteQuestList()
        {
            return m_completeQuestList;
        }

        public void PushUpdates()
        {
            // Skipped when nothing is pending or the five slots match the last push. For example,
            // a change only to updatedAt is not sent.
            if (m_questListToUpdate != null && QuestListHasChanged())
            {
                UpdateQuestList(m_questListToUpdate);
                // The baseline advances as soon as the request is sent, before any reply arrives.
                m_questListLastUpdated = m_questListToUpdate;
                m_questListToUpdate = null;
            }

            // Each pending quest goes out as its own request. A failure only shows a popup and is
            // not queued again, because the map is cleared below.
            foreach (string key in m_questsToUpdate.Keys)
            {
                m_questApi.updateQuest(key, m_questsToUpdate[key], ReceiveUpdateQuest, ReceiveUpdateQuestFail, null, TELNELINGateway.instance.GetHeader());
            }

            m_questsToUpdate.Clear();
        }

        private bool QuestListHasChanged()
        {
            // Compares only the five slots. One differing slot, such as questThree, is enough to
            // return true.
            return m_questListToUpdate.questOne != m_questListLastUpdated.questOne ||
                m_questListToUpdate.questTwo != m_questListLastUpdated.questTwo ||
                m_questListToUpdate.questThree != m_questListLastUpdated.questThree ||
                m_questListToUpdate.questFour != m_questListLastUpdated.questFour ||
                m_questListToUpdate.questFive != m_questListLastUpdated.questFive;
        }
    }
}
