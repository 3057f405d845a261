/*
 * Schedules newsfeed entries. Each Newsfeed is built from a NewsfeedData definition in an
 * asynchronously loaded collection and first waits in m_WaitingList. Every frame, Update hands
 * entries whose IsReady is true to the ready event. The manager's own handler then adds them to a
 * capped active list sorted by ready time. Both lists are saved after changes. Feeds queued before
 * the first load, including the saved ones reloaded by LoadFromServer, are parked in m_HoldList
 * and merged into waiting once the collection arrives. Quest completions, wallet status increases
 * and ready announcements queue further feeds, and the static instance is the most recently awoken
 * component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NewsfeedManager : MonoBehaviour 
{
	//---------------------
	// Constants
	//---------------------
	private const int kMaxDisplayCount	= 32;

	//-- Save Constants
	private const string kSaveKeyActive		= "Newsfeed Active Items";
	private const string kSaveKeyWaiting	= "Newsfeed Waiting Items";
	private const string kSaveFile			= "savefile";

	//-- Special Keys
	private const string kQuestDelimiter	= "_newsfeed_";
	private const string kQuestPositiveMarker	= "P";
	private const string kQuestNegativeMarker	= "N";

	//---------------------
	// Members
	//---------------------

	//-- Collection
	private NewsfeedCollection	m_Collection					= null;

	//-- Feed Lists
	private List<Newsfeed>		m_ActiveList					= new List<Newsfeed>();
	private List<Newsfeed>		m_WaitingList					= new List<Newsfeed>();
	/// <summary>
	/// Holds feeds queued while m_IsLoaded is false, until ProcessHoldList copies them into
	/// m_WaitingList.
	/// </summary>
	private List<Newsfeed>		m_HoldList						= new List<Newsfeed>();
	private bool				m_IsLoaded						= false;	//- Has the first load been called?

	//-- Events
	private Action<Newsfeed>	m_OnNewsfeedReady				= null;
	private Action<Newsfeed>	m_OnNewsfeedDeleted				= null;

	//---------------------
	// Instance
	//---------------------
	private static NewsfeedManager	s_Instance	= null;
	
	public static NewsfeedManager 	instance
	{
		get 
		{
			return (s_Instance);
		}
	}

	//---------------------
	// Init
	//---------------------
	private void Awake()
	{
		// The last component to run Awake becomes the instance.
		s_Instance	= this;

		// Registered in Awake, so the manager's own active-list handler runs before any subscriber
		// added later.
		RegisterForOnNewsfeedReady(OnNewsfeedReady);
		AssetManager.GetObjectAsync<NewsfeedCollection>("NewsfeedCollection", OnNewsfeedCollectionLoaded);
	}

	//---------------------
	// De-init
	//---------------------
	private void OnDestroy()
	{

	}
	
	//---------------------
	// OnEnable/OnDisable
	//---------------------
	private void OnEnable()
	{
		// The first enable can run before the collection has loaded. The load also sets
		// m_IsLoaded, so neither OnNewsfeedCollectionLoaded nor a later enable loads a second time.
		if (m_IsLoaded == false)
		{
			LoadFromServer();
		}
		AddListeners();
	}

	private void OnDisable()
	{
		RemoveListeners();
	}

	//---------------------
	// Add/Remove Listeners
	//---------------------
	private void AddListeners()
	{
		// The wallet handler is never removed; RemoveListeners only removes the message listener.
		Wallet.instance.OnStatusIncrease	+= OnStatusIncrease;
		MessageCenter.AddListener("Quest Complete", OnQuestComplete);
	}

	

	private void RemoveListeners()
	{
		MessageCenter.RemoveListener("Quest Complete", OnQuestComplete);
	}

	//---------------------
	// Load/Save
	//---------------------
	private void OnNewsfeedCollectionLoaded(NewsfeedCollection _collection)
	{
		// ProcessHoldList runs only from here, so held feeds reach the waiting list only after the
		// collection has loaded.
		m_Collection	= _collection;

		if (m_IsLoaded == false)
		{
			LoadFromServer();
		}

		ProcessHoldList();
	}

	private void LoadFromServer()
	{
		List<Newsfeed> newFeeds		= new List<Newsfeed>();

		//-- Collect all saved Newsfeeds
		if (SaveManager.HasData(kSaveKeyActive, kSaveFile) == true)
		{
			Newsfeed[] activeList	= SaveManager.Load<Newsfeed[]>(kSaveKeyActive, kSaveFile);

			if (activeList.Length > 0)
			{
				newFeeds.AddRange(activeList);
			}
		}

		if (SaveManager.HasData(kSaveKeyWaiting, kSaveFile))
		{
			Newsfeed[] waitList		= SaveManager.Load<Newsfeed[]>(kSaveKeyWaiting, kSaveFile);

			if (waitList.Length > 0)
			{
				newFeeds.AddRange(waitList);
			}
		}

		//-- Process all Newsfeeds queued for addition
		foreach (Newsfeed newFeed in newFeeds)
		{
			// This runs while m_IsLoaded is still false, so every saved feed, active or waiting,
			// goes to m_HoldList rather than straight to m_WaitingList.
			QueueUpNewsfeed(newFeed);
		}

		m_IsLoaded	= true;
	}

	private void SaveToServer()
	{
		// Null entries are stripped before the arrays are written.
		m_ActiveList.RemoveAll(o => o == null);
		m_WaitingList.RemoveAll(o => o == null);

		SaveManager.Save(kSaveKeyActive, m_ActiveList.ToArray(), kSaveFile);
		SaveManager.Save(kSaveKeyWaiting, m_WaitingList.ToArray(), kSaveFile);
	}

	//---------------------
	// Hold Queue
	//---------------------
	private void ProcessHoldList()
	{
		// addFeed is true when the ID is already in waiting or active, and only then is the held
		// feed skipped. For example, two held feeds with ID "x": the first joins waiting, and the
		// second is skipped because the first is now present.
		foreach (Newsfeed holdFeed in m_HoldList)
		{
			bool addFeed	= false;

			foreach (Newsfeed waitFeed in m_WaitingList)
			{
				if (waitFeed.m_ID == holdFeed.m_ID)
				{
					addFeed	= true;
				}
			}

			foreach (Newsfeed activeFeed in m_ActiveList)
			{
				if (activeFeed.m_ID == holdFeed.m_ID)
				{
					addFeed	= true;
				}
			}

			if (addFeed == false)
			{
				m_WaitingList.Add(holdFeed);
			}
		}
	}

	//---------------------
	// Update
	//---------------------
	private void Update()
	{
		ProcessWaiting();
	}

	private void ProcessWaiting()
	{
		List<Newsfeed> readyList	= null;

		if (GetReadyFeeds(out readyList) == false)
		{
			return;
		}

		for (int i = 0; i < readyList.Count; ++i)
		{
			if (m_OnNewsfeedReady != null)
			{
				m_OnNewsfeedReady(readyList[i]);
			}
			// Marked after the callbacks run, so handlers still see m_HasFired as it was before.
			readyList[i].m_HasFired	= true;
		}

		//--
		SaveToServer();
	}

	private bool GetReadyFeeds(out List<Newsfeed> _ready)
	{
		_ready	= new List<Newsfeed>();

		foreach (Newsfeed waiting in m_WaitingList)
		{
			if (waiting.IsReady == true)
			{
				if (waiting.IsNew == true)
				{
					// Only new feeds are stamped with the current server time; other feeds keep
					// their existing m_ReadyTime.
					waiting.m_ReadyTime	= TimeManager.GetServerTime(DateTime.Now);
				}
				_ready.Add(waiting);
			}
		}

		// Removal happens after the foreach, because changing m_WaitingList while enumerating it
		// would throw.
		for (int i = 0; i < _ready.Count; ++i)
		{
			m_WaitingList.Remove(_ready[i]);
		}

		return (_ready.Count > 0);
	}

	private void SortWaitingList()
	{
		// Ascending by ready time, so the earliest feeds come first.
		m_WaitingList.Sort((x, y) => x.m_ReadyTime.CompareTo(y.m_ReadyTime));
	}

	//---------------------
	// Get/Search
	//---------------------
	private List<NewsfeedData> GetAllOfType(NewsfeedData.Type _type)
	{
		if (m_Collection == null)
		{
			return (null);
		}

		List<NewsfeedData> dataOfType	= new List<NewsfeedData>();

		foreach (NewsfeedData data in m_Collection.m_Data)
		{
			if (data.m_Type != _type)
			{
				continue;
			}

			dataOfType.Add(data);
		}
		
		return (dataOfType);
	}

	private bool TryGetAllOfType(NewsfeedData.Type _type, out List<NewsfeedData> _dataOfType)
	{
		_dataOfType	= GetAllOfType(_type);

		return (_dataOfType != null && _dataOfType.Count > 0);
	}

	private List<Newsfeed> GetAllWaitingOfType(NewsfeedData.Type _type)
	{
		if (m_Collection == null)
		{
			return (null);
		}

		if (m_Collection.m_Data.Count == 0)
		{
			Debug.LogWarning("[NewsfeedManager::GetAllWaitingOfType] - There is no data in the main Collection!");
		}

		List<Newsfeed> dataOfType	= new List<Newsfeed>();

		foreach (Newsfeed newsfeed in m_WaitingList)
		{
			NewsfeedData newsfeedData	= null;

			// Waiting feeds whose ID has no definition are left out.
			if ((TryGetData(newsfeed.m_ID, out newsfeedData) == false) || (newsfeedData.m_Type != _type))
			{
				continue;
			}

			dataOfType.Add(newsfeed);
		}
		
		return (dataOfType);
	}

	private bool TryGetAllWaitingOfType(NewsfeedData.Type _type, out List<Newsfeed> _dataOfType)
	{
		_dataOfType	= GetAllWaitingOfType(_type);

		return (_dataOfType != null && _dataOfType.Count > 0);
	}

	//---------------------
	// Callbacks
	//---------------------
	private void OnNewsfeedReady(Newsfeed _feed)
	{
		m_ActiveList.Add(_feed);

		// The list was sorted on the previous call, so index 0 holds the earliest ready time. For
		// example, the 33rd entry evicts that oldest one.
		if (m_ActiveList.Count > kMaxDisplayCount)
		{
			m_ActiveList.Remove(m_ActiveList[0]);
		}

		//-- Sort
		m_ActiveList.Sort((x, y) => x.m_ReadyTime.CompareTo(y.m_ReadyTime));

		NewsfeedData	readyData	= GetData(_feed.m_ID);

		if (readyData != null && readyData.m_Type == NewsfeedData.Type.Announcements)
		{
			// Each announcement that becomes ready queues another random announcement, which may
			// be the same definition again.
			QueueUpNewsfeed(NewsfeedData.Type.Announcements);
		}
	}

	public Newsfeed OnQuestComplete(elveNex.Quest _quest, int _spiritReward = 0)
	{
		Newsfeed	queuedFeed	= null;

		//-- Check for positive and negative level-ups
		string positiveID	= _quest.questKey + kQuestDelimiter + kQuestPositiveMarker;
		string negativeID	= _quest.questKey + kQuestDelimiter + kQuestNegativeMarker;

		// A reward of zero or less picks the negative ID. For example, questKey "Q1" with reward
		// 10 gives "Q1_newsfeed_P", and reward 0 gives "Q1_newsfeed_N". GetData matches the ID
		// ignoring case.
		if (_spiritReward > 0)
		{
			queuedFeed	= QueueUpNewsfeed(positiveID, _spiritReward);
		}
		else
		{
			queuedFeed	= QueueUpNewsfeed(negativeID, _spiritReward);
		}

		//-- grab any story progress we may have with this quest
		List<NewsfeedData> storyData = null;
		if (!TryGetAllOfType(NewsfeedData.Type.Story, out storyData))
		{
			// no story data for quest complete, work is done
			return (queuedFeed);
		}

		List<NewsfeedData> unlockedStory = new List<NewsfeedData>();

		// determine if the quest story will trigger
		foreach (NewsfeedData feed in storyData)
		{ 
			if (feed.m_ExtraData == null) continue;
			if (feed.m_ExtraData.Length < 2) continue;
			// Story feeds are unlocked by the quest key stored as the second m_ExtraData element.
			if (feed.m_ExtraData[1] != _quest.questKey) continue;

			// these feeds are ready to go
			unlockedStory.Add(feed);
		}

		if (unlockedStory.Count > 0)
		{
			Debug.LogWarning("[NewsfeedManager::OnQuestComplete] - Found \"" + unlockedStory.Count + "\" ready story data!");
		}

		foreach (NewsfeedData feed in unlockedStory)
		{
			// Story feeds are queued with a spirit reward of 0.
			QueueUpNewsfeed(feed);
		}

		//--
		return (queuedFeed);
	}

	// A completed quest queues its feeds with the quest's spirit reward.
	private void OnQuestComplete(Message _message)
	{
		elveNex.Quest quest	= _message.GetParameter<elveNex.Quest>("Quest");
		int spiritReward	= 0;

		// If the value does not parse, int.TryParse leaves 0, which selects the negative feed.
		int.TryParse(quest[QuestDataHeaders.kHeaderVariableLegendReward], out spiritReward);
		OnQuestComplete(quest, spiritReward);
	}

	private void OnStatusIncrease(Wallet.SpiritRank _rank)
	{
		// Unique, so any LegendUp feeds still waiting are replaced by one newly picked at random.
		QueueUpNewsfeed(NewsfeedData.Type.LegendUp, true);
	}

	//---------------------
	// Operations
	//---------------------
	public void CancelWaitingOfType(NewsfeedData.Type _type)
	{
		List<Newsfeed> result	= null;

		if (!TryGetAllWaitingOfType(_type, out result))
		{
			return;
		}

		// Feeds held or already active are not touched. The removal is saved only by the next
		// SaveToServer.
		for (int i = 0; i < result.Count; ++i)
		{
			//-- Do a final save check to be safe
			if (m_WaitingList.Contains(result[i]))
			{
				m_WaitingList.Remove(result[i]);
			}
		}
	}

	//---------------------
	// Public
	//---------------------
	public NewsfeedData GetData(string _id)
	{
		if (m_Collection == null)
		{
			return (null);
		}

		for (int i = 0; i < m_Collection.m_Data.Count; ++i)
		{
			NewsfeedData feedData	= m_Collection.m_Data[i];

			// The ID is compared ignoring case, whereas FindNewsfeed compares exactly.
			if (string.Compare(feedData.m_NewsfeedID, _id, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				return (feedData);
			}
		}

		return (null);
	}

	public bool TryGetData(string _id, out NewsfeedData _data)
	{
		_data	= GetData(_id);

		return (_data != null);
	}

	public void QueueUpNewsfeed(NewsfeedData.Type _type, bool _unique = false)
	{
		List<NewsfeedData> newsfeedData	= null;

		// Returns before any cancel when the type has no definitions, so a unique request then
		// leaves waiting feeds in place.
		if (!TryGetAllOfType(_type, out newsfeedData))
		{
			return;
		}

		if (_unique == true)
		{
			CancelWaitingOfType(_type);
		}

		// Random.Range with int bounds excludes the maximum, so the index is between 0 and Count -
		// 1.
		NewsfeedData data	= newsfeedData[UnityEngine.Random.Range(0, newsfeedData.Count)];

		QueueUpNewsfeed(data);
	}

	public Newsfeed QueueUpNewsfeed(string _id, int _spiritReward = 0)
	{
		NewsfeedData	data	= null;

		if (!TryGetData(_id, out data))
		{
			return (null);
		}

		return (QueueUpNewsfeed(data, _spiritReward));
	}

	public Newsfeed QueueUpNewsfeed(NewsfeedData _data, int _spiritReward = 0)
	{
		Newsfeed	newFeed	= new Newsfeed(_data, _spiritReward);

		QueueUpNewsfeed(newFeed);

		return (newFeed);
	}

	public void QueueUpNewsfeed(Newsfeed _feed)
	{
		// After the first load, the feed is inserted, the list is re-sorted by ready time and both
		// lists are saved; before it, the feed is held.
		if (m_IsLoaded)
		{
			m_WaitingList.Add(_feed);
			SortWaitingList();

			SaveToServer();
		}
		else
		{
			m_HoldList.Add(_feed);
		}
	}

	public void SetNewsfeedSpiritReward(string _id, int _spirit)
	{
		Newsfeed	feed	= FindNewsfeed(_id);

		if (feed == null)
		{
			return;
		}

		// The new reward is kept in memory and written out with the next SaveToServer.
		feed.m_SpiritReward	= _spirit;
	}

	public Newsfeed FindNewsfeed(string _id)
	{
		// The waiting list is searched before the active list, using an exact ID match; the result
		// is null if neither holds the ID.
		Newsfeed	feed	= m_WaitingList.Find(o => o.m_ID == _id);

		if (feed != null)
		{
			return (feed);
		}

		feed				= m_ActiveList.Find(o => o.m_ID == _id);

		return (feed);
	}

	//---------------------
	// Events
	//---------------------
	public void RegisterForOnNewsfeedReady(Action<Newsfeed> _callback)
	{
		m_OnNewsfeedReady	+= _callback;
	}

	public void RegisterForOnNewsfeedDeleted(Action<Newsfeed> _callback)
	{
		m_OnNewsfeedDeleted	+= _callback;
	}

	public void DeregisterForOnNewsfeedReady(Action<Newsfeed> _callback)
	{
		m_OnNewsfeedReady	-= _callback;
	}

	public void DeregisterForOnNewsfeedDeleted(Action<Newsfeed> _callback)
	{
		m_OnNewsfeedDeleted	-= _callback;
	}
}
