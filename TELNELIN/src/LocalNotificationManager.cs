/*
 * Schedules device local notifications from a CSV table of notification rows.
 * LocalNotificationManager loads the CSV asynchronously on Awake and groups its rows by their type
 * column: the first row of each type builds a LocalNotificationGame holding that row's value
 * columns, and each later row of the same type only adds another text key. When the application
 * loses focus, each group works out a time from current game state and schedules through
 * wfLocalNotifications. When focus returns, all pending notifications are cleared. Each
 * notification's text is a key picked at random from the group, resolved through Localizer and
 * MainUI.FindReplaceSpecialTags.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One notification group per type: the parsed type, the non-empty value columns of its first row,
/// and the localization keys its text is drawn from.
/// </summary>
internal class LocalNotificationGame {
    private const string kPlayerNameFlag = "[PLAYERNAME]";
    private const string kEventNameFlag = "[EVENTNAME]";

    public enum LocalNotificationType {
        energy_full = 0,
        quest_available = 1,
        quest_expiration = 2,
        come_back = 3
    }

    private LocalNotificationType m_Type;
    private string m_ID;
    /// <summary>
    /// Non-empty value columns kept in X, Y, Z order; a blank column is dropped, so later values
    /// move down an index, e.g. a blank valueX puts valueY at index 0.
    /// </summary>
    private string[] m_Values;

    /// <summary>
    /// Localization keys, each "$" plus a CSV row key; one is chosen at random every time a
    /// notification is scheduled.
    /// </summary>
    public List<string> m_NotificationText = new List<string>();

    public LocalNotificationGame(string _id, LocalNotificationManager.RowData _csvRowData) {
        m_ID = _id;
        LoadFromCSV(_csvRowData);
    }
    public bool IsComeBack { get { return m_Type == LocalNotificationType.come_back; } }

    public LocalNotificationType Type { get { return m_Type; } }

    /// <summary>
    /// Picks uniformly, since the int Range upper bound is exclusive, then localizes and replaces
    /// special tags. The constructor's LoadFromCSV call adds the first key, so the list is not
    /// empty after construction.
    /// </summary>
    private string GetNotificationText() {
        string randomEntry = m_NotificationText[UnityEngine.Random.Range(0, m_NotificationText.Count)];
        return MainUI.FindReplaceSpecialTags(Localizer.GetLocalizedString(randomEntry));
    }

    /// <summary>
    /// Returns now moved forward to the next date on the named weekday, keeping the current time of
    /// day; today counts as zero days ahead. For example on a Friday (5), "Monday" (1) gives 1 - 5
    /// = -4, wrapped to 3 days.
    /// </summary>
    private System.DateTime GetDateFromDay(string _day) {
        int daysUntilDate = (int)GetDayOfWeek(_day) - (int)System.DateTime.Now.DayOfWeek;
        if(daysUntilDate < 0) {
            daysUntilDate = 7 + daysUntilDate;
        }

        return System.DateTime.Now.AddDays(daysUntilDate);
    }

    /// <summary>
    /// Takes an English weekday name such as "Monday"; Enum.Parse throws on a name that is not a
    /// DayOfWeek member.
    /// </summary>
    private System.DayOfWeek GetDayOfWeek(string _day) {
        return (System.DayOfWeek)(int)System.Enum.Parse(typeof(System.DayOfWeek), _day);
    }

    /// <summary>
    /// The row's own key becomes the first text entry, then the type column is parsed by enum name,
    /// and Enum.Parse throws when it is not a LocalNotificationType name.
    /// </summary>
    public void LoadFromCSV(LocalNotificationManager.RowData _csvRowData) {
        m_NotificationText.Add("$" + m_ID);

        m_Type = (LocalNotificationType)(int)System.Enum.Parse(typeof(LocalNotificationType), _csvRowData.type);

        List<string> values = new List<string>();
        if(!string.IsNullOrEmpty(_csvRowData.valueX)) {
            values.Add(_csvRowData.valueX);
        }
        if(!string.IsNullOrEmpty(_csvRowData.valueY)) {
            values.Add(_csvRowData.valueY);
        }
        if(!string.IsNullOrEmpty(_csvRowData.valueZ)) {
            values.Add(_csvRowData.valueZ);
        }

        m_Values = values.ToArray();
    }

    /// <summary>
    /// Each branch reads live game state, so the times it schedules depend on the moment this is
    /// called.
    /// </summary>
    public void ScheduleNotification() {
        switch(m_Type) {
            case LocalNotificationType.energy_full: {
                ScheduleEnergyFullNotification();
            } break;

            case LocalNotificationType.quest_available: {
                ScheduleQuestAvailableNotification();
            } break;

            case LocalNotificationType.quest_expiration: {
                ScheduleQuestExpirationNotification();
            } break;

            case LocalNotificationType.come_back: {
                ScheduleComeBackNotification();
            } break;
        }
    }

    /// <summary>
    /// Called for later CSV rows of the same type; only their key is kept, not their value columns.
    /// </summary>
    public void AddNotificationTextEntry(string _notificationTextEntry) {
        m_NotificationText.Add(_notificationTextEntry);
    }

    /// <summary>
    /// Nothing is scheduled when energy is already at or above the maximum.
    /// </summary>
    private void ScheduleEnergyFullNotification() {
        int energy = Wallet.instance.Energy;
        int maxEnergy = Wallet.instance.MaxEnergy;

        int remainingEnergy = maxEnergy - energy;
        if(remainingEnergy <= 0) {
            return;
        }

        // Five minutes per missing point, less the part of the current point already passed.
        // Example: energy 7 of 10 leaves 3, giving 15 minutes; if GetTimeUntilEnergy returns 2
        // minutes, 3 have passed and the notice fires 12 minutes from now.
        System.TimeSpan energyRefillTime = new System.TimeSpan(0, 5 * remainingEnergy, 0);

        System.TimeSpan timePassed = new System.TimeSpan(0, 5, 0) - Wallet.instance.GetTimeUntilEnergy();
        energyRefillTime -= timePassed;

        System.DateTime expirationDate = System.DateTime.Now + energyRefillTime;
        wfLocalNotifications.ScheduleNotification(string.Empty, GetNotificationText(), expirationDate);
    }

    /// <summary>
    /// At most one notice per active quest: the first task not yet done decides, and only a delayed
    /// one schedules a notice at its taskStartTime. The active quest collection is copied into a
    /// new list before the loop.
    /// </summary>
    private void ScheduleQuestAvailableNotification() {
        List<elveNex.Quest> activeQuests = new List<elveNex.Quest>(elveNex.GameQuestManager.activeQuests);
        for(int i = 0; i < activeQuests.Count; ++i) {
            elveNex.Quest quest = activeQuests[i];
            if(quest == null) {
                continue;
            }

            foreach(elveNex.Task task in quest.taskList) {
                if(task.isDone) {   // If quest is done , skip
                    continue;
                }

                if(task.isDelayed) {    // If quest is not done and is on cool down , notify when cool down is done
                    System.DateTime questAvailable = task.taskStartTime;
                    wfLocalNotifications.ScheduleNotification(string.Empty, GetNotificationText(), questAvailable);
                }
                // Stops at the first unfinished task whether or not it was delayed, so later tasks
                // of the quest are not checked.
                break;
            }
        }
    }

    /// <summary>
    /// The lead time comes from the first kept value; with no values nothing is scheduled.
    /// </summary>
    private void ScheduleQuestExpirationNotification() {
        if(m_Values.Length == 0) {
            return;
        }

        // The TimeSpan(hours, minutes, seconds) constructor puts the value in the minutes slot, so
        // a value of 30 gives a 30-minute lead.
        System.TimeSpan hoursBeforeExpiration = new System.TimeSpan(0, System.Convert.ToInt32(m_Values[0]), 0);

        List<elveNex.Quest> activeQuests = new List<elveNex.Quest>(elveNex.GameQuestManager.activeQuests);
        for(int i = 0; i < activeQuests.Count; ++i) {
            elveNex.Quest quest = activeQuests[i];
            if(quest == null) {
                continue;
            }

            foreach(elveNex.Task task in quest.taskList) {
                if(task.isDone) {   // If quest is done , skip
                    continue;
                }

                if(task.taskEndTime.Year < 2000) {  // If quest has no expiration , skip
                    break;
                }

                System.DateTime questNotification = task.taskEndTime;  // If quest is in progress and it expires at a certain time , notify ahead of the expiration
                // Only tasks in progress whose lead-adjusted time is still ahead get a notice; a
                // task ending at 18:00 with a 30-minute lead fires at 17:30, and only if it is not
                // yet 17:30.
                if(task.inProgress && questNotification - hoursBeforeExpiration > System.DateTime.Now) {
                    System.DateTime notificationDate = questNotification - hoursBeforeExpiration;
                    wfLocalNotifications.ScheduleNotification(string.Empty, GetNotificationText(), notificationDate);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Needs exactly three values: dash-separated weekday names, a time in "h:mm tt" form such as
    /// "6:30 PM", and a minimum number of hours from now. One notice is scheduled per listed day at
    /// that time.
    /// </summary>
    private void ScheduleComeBackNotification() {
        if(m_Values.Length != 3) {
            return;
        }

        // Only the time of day of this parsed value is used; its date part plays no role.
        System.DateTime stringDateTime = System.DateTime.ParseExact(m_Values[1], "h:mm tt", System.Globalization.CultureInfo.InvariantCulture);
        int minAmountOfHoursUntilComeBack = System.Convert.ToInt32(m_Values[2]);

        string[] daysToComeBack = m_Values[0].Split('-');
        for(int i = 0; i < daysToComeBack.Length; ++i) {
            System.DateTime betweenDays = GetDateFromDay(daysToComeBack[i]);

            // Subtracting the gap between the two times of day moves the date to the target time.
            // Example: on Wednesday 10:00 with "Friday" and "6:30 PM", Friday 10:00 minus (10:00 -
            // 18:30) gives Friday 18:30, 56.5 hours ahead.
            System.TimeSpan timeOfDay = betweenDays.TimeOfDay - stringDateTime.TimeOfDay;
            System.DateTime comeBackDate = betweenDays - timeOfDay;

            // Drops dates nearer than the minimum; with a minimum of zero or more this also drops
            // today's date once its time has passed, as the gap is then negative.
            if((comeBackDate - System.DateTime.Now).TotalHours < minAmountOfHoursUntilComeBack) {
                continue;
            }

            wfLocalNotifications.ScheduleNotification(string.Empty, GetNotificationText(), comeBackDate);
        }
    }
}

public class LocalNotificationManager : MonoBehaviour {
    /// <summary>
    /// One entry per type, in the order each type first appears in the CSV.
    /// </summary>
    private List<LocalNotificationGame> m_Notifications = new List<LocalNotificationGame>();

    /// <summary>
    /// Typed view of one CSV row; the list needs at least ten entries, read at the CSVColumn
    /// positions. LocalNotificationGame reads only the type and the three value fields.
    /// </summary>
    public class RowData {
        public string type;
        public string notificationText;
        public string imageFile;
        public string soundFile;
        public string valueX;
        public string valueY;
        public string valueZ;

        public RowData(List<string> list) {
            type = list[(int)CSVColumn.Type];
            notificationText = list[(int)CSVColumn.Notification];
            imageFile = list[(int)CSVColumn.Image];
            soundFile = list[(int)CSVColumn.Sound];
            valueX = list[(int)CSVColumn.ValueX];
            valueY = list[(int)CSVColumn.ValueY];
            valueZ = list[(int)CSVColumn.ValueZ];
        }
    }

    /// <summary>
    /// Positions in a row list; Notes, Description and Trigger are not copied into RowData.
    /// </summary>
    private enum CSVColumn {
        Notes = 0,
        Type = 1,
        Notification = 2,
        Image = 3,
        Sound = 4,
        Description = 5,
        Trigger = 6,
        ValueX = 7,
        ValueY = 8,
        ValueZ = 9
    }

    [SerializeField] private string m_DataCSV = "LocalNotifications";

    /// <summary>
    /// Loading is asynchronous, so until OnCSVLoaded runs the list is empty and a focus loss
    /// schedules nothing.
    /// </summary>
    protected void Awake() {
        AssetManager.GetObjectAsync<TextAssetAsset>(m_DataCSV, OnCSVLoaded);
    }

    /// <summary>
    /// A null asset leaves the list empty for the rest of the session.
    /// </summary>
    protected void OnCSVLoaded(TextAssetAsset _csvAsset) {
        if(_csvAsset == null) {
            return;
        }

        LoadNotifications(new CSV(_csvAsset.sourceFile.text));
    }

    /// <summary>
    /// Walks every row key and skips blank ones. For rows A (energy_full), B (come_back) and C
    /// (energy_full), A and B create entries, while C only adds "$C" to A's texts.
    /// </summary>
    protected void LoadNotifications(CSV _notificationCSV) {
        int notifictionIndex = 0;

        List<string> rows = new List<string>(_notificationCSV.GetRowKeys());
        while(notifictionIndex != rows.Count) {
            string rowKey = rows[notifictionIndex];
            if(string.IsNullOrEmpty(rowKey)) {
                ++notifictionIndex;
                continue;
            }

            RowData csvRowData = new RowData(_notificationCSV.GetRowData(rowKey));
            LocalNotificationGame notification = GetNotification(csvRowData.type);
            if(notification == null) {
                notification = new LocalNotificationGame(rowKey, csvRowData);
                m_Notifications.Add(notification);
            } else {
                notification.AddNotificationTextEntry("$" + rowKey);
            }

            ++notifictionIndex;
        }
    }

    /// <summary>
    /// The type name is parsed first, so an unknown type throws before the lookup; returns null
    /// when no entry of that type exists yet.
    /// </summary>
    private LocalNotificationGame GetNotification(string _type) {
        LocalNotificationGame.LocalNotificationType typeConverted = (LocalNotificationGame.LocalNotificationType)(int)System.Enum.Parse(typeof(LocalNotificationGame.LocalNotificationType), _type);
        return m_Notifications.Find(o => o.Type == typeConverted);
    }

    /// <summary>
    /// Every focus loss schedules all groups again from current state; regaining focus calls
    /// ClearAll, so notices from the last focus loss do not stay pending during play.
    /// </summary>
    protected void OnApplicationFocus(bool _focus) {
        if(!_focus) {
            ScheduleNotifications();
        } else {
            wfLocalNotifications.ClearAll();
        }
    }

    protected void ScheduleNotifications() {
        foreach(LocalNotificationGame notification in m_Notifications) {
            notification.ScheduleNotification();
        }
    }
}
