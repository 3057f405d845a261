using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using elveNex;

public class ExitPoint : MonoBehaviour, IRoomStateListener
{
	[System.Serializable]
	public class Exit
	{
		[DBValue(typeof(RoomAsset))]
		public string nextRoom = null;
		public bool returnToPreviousRoom = false;
		[StringTableKey]
		public string nextRoomName = null;

		public string travelToString = null;
        public ExitNodeTypes travelToDoor = ExitNodeTypes.directory;


        public bool valid = true;
	}

	private const string m_areaValidSound = "door_open";
	private const string m_areaLockedSound = "door_locked";
	private const string m_validDoorSound = "menu_select";
	private const string m_lockedDoorSound = "locked_error";

	public Exit[] exits = null;
	[StringTableKey]
	public string doorLabel = null;
	public bool alwaysShowList = false;
	public bool expandRight = true;

	private bool exitIsValid = false;
    private bool _exitIsUnlocked = false;
	public bool exitIsUnlocked
	{
		get { return _exitIsUnlocked; }
	}

	private bool _canInteract = true;
	public bool canInteract
	{
		get { return _canInteract; }
		set
		{
			_canInteract = value;
			if (spawnedNode != null)
			{
				spawnedNode.SetInteractible(value);
			}
		}
	}

	public ExitNodeTypes DoorType = ExitNodeTypes.directory;
    private string closedDoorSprite = "Icon_DoorLock";
    private Sprite doorSprite;

    public bool playTravelAnimation = false;

	public string travelFromString = null;
	public ExitNodeTypes travelFromDoor = ExitNodeTypes.directory;

    bool unloadDoorSpriteOnSwitch = false;

    public void OnPreLoad(Room room)
    {
        HideExit();
    }

    public void OnCleanup(Room room)
    {
    }

    public void OnExit(Room room)
	{
		canInteract = false;
		World.instance.DeregisterForSpawnDoorUI(SpawnExitUI);
		World.instance.DeregisterForDespawnDoorUI(DespawnExitUI);
		World.instance.DeregisterForRoomAccessChange(Validate);
		World.instance.conversation.DeregisterForConversationBegin(OnConversationBegin);
		World.instance.conversation.DeregisterForConversationEnd(OnConversationEnd);
		World.instance.conversation.DeregisterForConversationCancelled(OnConversationCancelled);
	}

    public void OnEnter(Room room)
    {
        World.instance.RegisterForSpawnDoorUI(SpawnExitUI);
        World.instance.RegisterForDespawnDoorUI(DespawnExitUI);
        SpawnExitUI();

        World.instance.RegisterForRoomAccessChange(Validate);
        World.instance.conversation.RegisterForConversationBegin(OnConversationBegin);
        World.instance.conversation.RegisterForConversationEnd(OnConversationEnd);
        World.instance.conversation.RegisterForConversationCancelled(OnConversationCancelled);
    }

    void SpawnExitUI()
    {
        if(World.instance.doorsAreVisible)
        {
            GameObject prefab = Resources.Load("Exit/Exit") as GameObject;
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localPosition = Vector3.zero;

            spawnedNode = go.GetComponent<ExitNode>();
            spawnedNode.SetButtonCallbacks(Interact);
            spawnedNode.SetLabel(Localizer.GetLocalizedString(doorLabel).Replace("\"\"", "\""));

            Validate();
        }

    }

    void DespawnExitUI()
    {
        if(!World.instance.doorsAreVisible && spawnedNode != null)
            Destroy(spawnedNode.gameObject);
    }

    void Validate()
    {
        bool hasValid = false;
        for (int x = 0; x != exits.Length; ++x)
        {
            if (exits[x].returnToPreviousRoom)
            {
                exits[x].valid = LockedRoomManager.IsRoomUnlocked("$prev");
            }
			else
			{
				// enable/disable main exit
				exits[ x ].valid = World.instance.RoomIsValid(exits[ x ].nextRoom);
			}

            hasValid |= exits[x].valid;

        }

		if( !hasValid )
        {
            DisableExit();
            
        }
        else
        {
            EnableExit();
            
        }
    }

    public void ExternalEnable()
    {
        EnableExit();
    }

	public void ExternalDisable(string reason)
	{
		DisableExit();
	}

    void OnConversationBegin(DialogConversation conversation, CharacterBase speaker, string questName, string questDuration)
    {
        HideExit();
    }

    void OnConversationEnd(CharacterConversation conversation, bool restarted)
    {
        Validate();
    }

    void OnConversationCancelled()
    {
        Validate();
    }

    void HideExit()
    {
        canInteract = false;
        World.instance.currentRoom.DeregisterExitCallback(HideExit);
    }

    void SetDoorIcon(Sprite icon)
    {
        if (icon == doorSprite && unloadDoorSpriteOnSwitch)
        {
            AssetManager.ReleaseAsset<SpriteAsset>(closedDoorSprite);
            unloadDoorSpriteOnSwitch = false;
        }

        if (icon != doorSprite)
        {
            unloadDoorSpriteOnSwitch = true;
        }

        Debug.Log("Setting icon to : " + icon, gameObject);
        if (spawnedNode != null)
        {
            spawnedNode.SetDoorIcon(icon);
        }
    }

    void DisableExit()
    {
        AssetManager.GetObjectAsync<ExitNodeIcons>("ExitNodeIconsAsset", delegate (ExitNodeIcons icons)
        {
            doorSprite = icons.GetIcon(ExitNodeTypes.locked);
            if (spawnedNode != null)
            {
                spawnedNode.SetDoorBackground(doorSprite);
                SetDoorIcon(null);
            }
        });
        

        canInteract = true;
        _exitIsUnlocked = false;
        exitIsValid = false;
    }

    void EnableExit()
    {

        AssetManager.GetObjectAsync<ExitNodeIcons>("ExitNodeIconsAsset", delegate (ExitNodeIcons icons)
        {
            if (DoorType == ExitNodeTypes.socialRoom)
            {
                doorSprite = icons.GetIcon(ExitNodeTypes.purpleBG);
            }
            else
            {
                doorSprite = icons.GetIcon(ExitNodeTypes.blueBG);
            }
            if (spawnedNode != null)
            {
                spawnedNode.SetDoorBackground(doorSprite);
            }
        });

        AssetManager.GetObjectAsync<ExitNodeIcons>("ExitNodeIconsAsset", delegate (ExitNodeIcons icons)
        {
            doorSprite = icons.GetIcon(DoorType);
            SetDoorIcon(doorSprite);
        });


        canInteract = true;
        _exitIsUnlocked = true;
        exitIsValid = true;
    }

	private ExitNode spawnedNode = null;
    public void Interact()
    {
        if (!canInteract)
        {
            return;
        }

        if (DoorType == ExitNodeTypes.directory || DoorType == ExitNodeTypes.travel)
        {
            if (MainUI.instance.VALNEBEXPanelOpen)
            {
                return;
            }
        }

        if (_exitIsUnlocked && exitIsValid)
        {
            SoundPlayer.instance.PlaySound(m_areaValidSound);

            List<TravelEntry> choices = new List<TravelEntry>();

            for (int x = 0; x != exits.Length; ++x)
            {
                HashSet<Quest> instances = RoomInstanceManager.GetRoomInstances(exits[x].nextRoom);
				bool isSocialRoom = RoomInstanceManager.IsRoomSocial( exits[x].nextRoom ) && World.instance.SocialQuestsEnabled;

				if( isSocialRoom )
				{
					string localizedRoomName = GetLocalizedRoomName( exits[x] );

					Quest activeSocialQuest = GameQuestManager.GetActiveSocialQuest();
					if( activeSocialQuest == null || activeSocialQuest[ "Location" ] != exits[x].nextRoom)
						choices.Add( new TravelEntry( localizedRoomName, !exits[ x ].valid, x, "social" ) );
					else
						choices.Add( new TravelEntry( localizedRoomName, !exits[ x ].valid, x, activeSocialQuest.questKey ) );
				}

                if (instances.Count == 0 && !isSocialRoom)
                {
                    string localizedRoomName = GetLocalizedRoomName(exits[x]);
                    choices.Add(new TravelEntry(localizedRoomName, !exits[x].valid, x, null));
                }
                else if (instances.Count == 1)
                {
                    string localizedRoomName = GetLocalizedRoomName(exits[x]);
					if( isSocialRoom && World.instance.SocialQuestsEnabled )
					{
						localizedRoomName = GetLocalizedQuestName( instances.First().questKey );
						string[] splitResult = localizedRoomName.Split('\n');
						if( splitResult.Length > 1 )
							localizedRoomName = splitResult[ 1 ].Trim();
					}
					choices.Add( new TravelEntry( localizedRoomName, !exits[ x ].valid, x, instances.First().questKey ) );
                }
                else
                {
                    foreach (Quest instance in instances)
                    {
                        name = GetLocalizedQuestName(instance.questKey);
                        choices.Add(new TravelEntry(name, !exits[x].valid, x, instance.questKey));
                    }
                }
            }

            spawnedNode.canFocus = (choices.Count != 1) ? true : false;

            int numUnlocked = 0;
            int index = -1;
            for (int i = 0; i < choices.Count; ++i)
            {
                if (!choices[i].locked)
                {
                    if (index == -1)
                    {
                        index = i;
                    }
                    ++numUnlocked;
                }
            }

            if (index == -1)
                index = 0;

            // if multiple places/only one place it to travel to, just take regular door
            if (choices.Count == 1 || (!alwaysShowList && numUnlocked == 1))
            {
                OnExitChoice(choices[index]);
            }
            else if (choices.Count > 0)
            {
                TravelUI.instance.ShowTravelUI(transform, expandRight, choices.ToArray(), OnExitChoice);
            }
            else
            {
#if UNITY_EDITOR
                throw new Exception("Travel door did not find any locations to travel to.");
#endif
            }
        }
        else
        {
            SoundPlayer.instance.PlaySound(m_areaLockedSound);
            ShowRoomLocked();
        }
    }

    string GetLocalizedQuestName(string questID)
    {
        return Localizer.GetLocalizedString("$" + questID + "_name").Replace("\"\"", "\"");
    }

    string GetLocalizedRoomName(Exit exit)
    {
        string localizedRoomName = exit.nextRoomName;
        if (localizedRoomName == null)
        {
            localizedRoomName = exit.nextRoom;
        }
        else
        {
            localizedRoomName = Localizer.GetLocalizedString(localizedRoomName).Replace("\"\"", "\"");
        }

        return localizedRoomName;
    }

    void ShowRoomLocked()
    {
        GenericMessagePopup.instance.DisplayMessageImmediate(
                                false,
                                Localizer.GetLocalizedString("$room_locked_description"),
                                Localizer.GetLocalizedString("$generic_popup_ok"),
                                null,
                                Localizer.GetLocalizedString("$room_locked_title"),
                                string.Empty,
                                null,
                                string.Empty,
								null,
								true);
    }

	void OnExitChoice(TravelEntry choice)
	{	
		if( exits[ choice.index ].valid )
		{
			SoundPlayer.instance.PlaySound( m_validDoorSound );

			if( !string.IsNullOrEmpty( exits[ choice.index ].nextRoom ) )
			{
				RoomInstanceManager.CurrentQuestRoom = choice.questID;
			}

            Exit exit = exits[choice.index];

            if (exit.returnToPreviousRoom)
            {
                exit.nextRoom = "$prev";
            }

            if (playTravelAnimation)
            {
                World.instance.SetUpTravelScreen(travelFromDoor, exit.travelToDoor, travelFromString, exit.travelToString, exit.nextRoom);
            }
            else
            {
                World.instance.TransitionRooms(exit.nextRoom);
            }
		}
		else
		{
			SoundPlayer.instance.PlaySound( m_lockedDoorSound );
		}
    }

}
