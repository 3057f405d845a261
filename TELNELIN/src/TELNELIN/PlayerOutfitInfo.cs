/*
 * Keeps the player's current outfit in step with the server. At start-up it either fetches the
 * outfit whose UUID was saved locally or creates a default outfit for the player, and it later
 * copies slot IDs and colours between that outfit and the game's OutfitData. Server replies and
 * failures are turned into queued messages, so the listeners for those messages save the UUID,
 * report to playerInfo and clear the initializing flag. Slots are matched by position between the
 * CustomizationSlot enum names and OutfitData.clothingIDs, and all colours travel as one delimited
 * string under the "color" key. Initialize must run before PushData or SetOutfitData, since both
 * rely on the fetched outfit and the slot name table.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN
{
    public class PlayerOutfitInfo
    {
        private const string kColorsKey = "color";

        public const string kOutfitUUID = "outfitID";

        /// <summary>
        /// True from the start of Initialize until SaveUUID runs after a successful fetch or
        /// create. A failed fetch checks it to choose between the start-up error path and a popup.
        /// </summary>
        private bool m_isInitializing;
        /// <summary>
        /// Retry action chosen by an error callback and handed to playerInfo by HandleInitError,
        /// which then clears it.
        /// </summary>
        private Action m_errorHandler;

        private CurrentOutFit m_currentOutfit;
        /// <summary>
        /// Lower-cased CustomizationSlot names in enum order, so index i here pairs with index i of
        /// OutfitData.clothingIDs and clothingColors.
        /// </summary>
        private string[] m_itemNames;

        private TELNELIN.Api.PlayersApi playerApi
        {
            get { return TELNELINGateway.instance.playersApi; }
        }

        private TELNELIN.Api.CurrentoutfitsApi outfitApi
        {
            get { return TELNELINGateway.instance.outfitApi; }
        }

        /// <summary>
        /// Before Initialize the flag is still false, so this reports true at that point.
        /// </summary>
        public bool isReady
        {
            get { return !m_isInitializing; }
        }

        private string kSaveGameKey
        {
            get { return TELNELINGateway.instance.kSaveGameKey; }
        }

        public void Initialize()
        {
            m_isInitializing = true;

            // Enum names are returned in declaration order and lower-cased so they compare with
            // lower-case server keys such as those built in DefaultOutfit.
            string[] names = Enum.GetNames(typeof(ItemData.CustomizationSlot));
            m_itemNames = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                m_itemNames[i] = names[i].ToLower();
            }

            // With the host disabled no request is sent, so m_isInitializing stays true and
            // isReady stays false.
            if (TELNELINGateway.instance.apiHost != TELNELINGateway.Host.Disabled)
            {
                if (CanLoad())
                {
                    Load();
                }
                else
                {
                    Create();
                }
            }

            // The network callbacks only queue these messages, and these handlers do the follow-up
            // work of saving and reporting.
            MessageCenter.AddListener("Descendants_SaveOutfitUUID", SaveUUID);
            MessageCenter.AddListener("Descendants_OutfitInitError", HandleInitError);
        }

        private bool CanLoad()
        {
            return SaveManager.HasData(kOutfitUUID, kSaveGameKey);
        }

        private void Load()
        {
            string uuid = SaveManager.Load<string>(kOutfitUUID, kSaveGameKey);
            // The saved UUID names the outfit record itself, unlike RetryGet, which looks the
            // outfit up by the player's UUID.
            outfitApi.getCurrentOutFit(uuid, ReceiveOutfitData, ReceiveGetOutfitError, null, TELNELINGateway.instance.GetHeader());
        }

        private void Create()
        {
            // Sends DefaultOutfit, whose slots are all empty strings. Success goes to the same
            // ReceiveOutfitData used by Load.
            playerApi.createPlayerCurrentOutFit(TELNELINGateway.instance.playerInfo.UUID, DefaultOutfit(), ReceiveOutfitData, ReceiveCreateOutfitError, null, TELNELINGateway.instance.GetHeader());
        }

        private void ReceiveOutfitData(CurrentOutFit outfit)
        {
            // Shared result for load, create and retry. Queuing the save message afterwards makes
            // SaveUUID store this outfit's uuid.
            m_currentOutfit = outfit;

            Message m = new Message("Descendants_SaveOutfitUUID");
            MessageCenter.QueueMessage(m);

            m = new Message("Descendants_Networking_ItemInitialized");
            MessageCenter.QueueMessage(m);
        }

        private void ReceiveGetOutfitError(wfHttpsException ex)
        {
            string error = string.Format("[PlayerOutfitInfo]Issue grabbing outfit data: {0}\n{1}:\t{2}", ex.Message, ex.StatusCode, ex.Description);

            // During start-up the retry is routed through playerInfo via the init error message.
            // Afterwards the user is asked to retry through a popup.
            if (m_isInitializing)
            {
                m_errorHandler = RetryGet;
                Message m = new Message("Descendants_OutfitInitError");
                MessageCenter.QueueMessage(m);
            }
            else
            {
                GenericMessagePopup.instance.QueueMessage("Cannot connect to the network.  Press 'OK' to try again.", "OK", RetryGet);
            }
        }

        private void ReceiveCreateOutfitError(wfHttpsException ex)
        {
            // A create failure whose description contains "400" retries by fetching the player's
            // existing outfit. Any other failure retries the create.
            if (ex.Description.Contains("400"))
            {
                m_errorHandler = RetryGet;
            }
            else
            {
                m_errorHandler = RetryCreation;
            }

            Message m = new Message("Descendants_OutfitInitError");
            MessageCenter.QueueMessage(m);
        }

        private void RetryCreation()
        {
            // Registers with playerInfo's response list again before the new request, just as
            // RetryGet does during start-up.
            TELNELINGateway.instance.playerInfo.AddToResponseList(this);
            Create();
        }

        private void RetryGet()
        {
            // playerInfo waits for a response only during start-up. Later retries come from the
            // popup and skip the registration.
            if (m_isInitializing) { TELNELINGateway.instance.playerInfo.AddToResponseList(this); }
            playerApi.getPlayerCurrentOutFit(TELNELINGateway.instance.playerInfo.UUID, ReceiveOutfitData, ReceiveGetOutfitError, null, TELNELINGateway.instance.GetHeader());
        }

        private void HandleInitError(Message m)
        {
            TELNELINGateway.instance.playerInfo.HandleInitResponse(this, m_errorHandler);
            // Cleared so a stale handler is not handed over on a later error.
            m_errorHandler = null;
        }

        /// <summary>
        /// Writes local slot IDs and colours into a dictionary copy of the current outfit and sends
        /// it. m_currentOutfit is replaced before the request, so a retry after failure resends the
        /// same data.
        /// </summary>
        public void PushData(OutfitData data)
        {
            // Serialize our item IDs
            Dictionary<string, object> outfit = m_currentOutfit.Serialize();

            // Update item IDs
            for (int i = 0; i < m_itemNames.Length; i++)
            {
                // Crappy special case needed because "base" is too generic of a key to use and causes collision w/ "basenocolor"

                string key = m_itemNames[i];
                if (string.Compare(key, "base", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    key = "basenocolor";
                }

                // Slots without a matching key are skipped, so no new key is ever added.
                // data.clothingIDs must have at least as many entries as there are slot names.
                if (outfit.ContainsKey(key))
                {
                    outfit[key] = data.clothingIDs[i];
                }
            }

            // Update colors
            outfit[kColorsKey] = EncodeColors(data.clothingColors);

            // The converted outfit is kept even if the push later fails, so TryPushAgain and
            // SetOutfitData see the new values.
            m_currentOutfit = (CurrentOutFit)outfit;
            outfitApi.updateOutFit(m_currentOutfit.uuid, m_currentOutfit, SuccessfulPush, FailedPush, null, TELNELINGateway.instance.GetHeader());
        }

        private void SuccessfulPush(CurrentOutFit outfit)
        {
        }

        private void FailedPush(wfHttpsException ex)
        {
            // The only recovery on failure is the retry offered through the popup. The local
            // outfit already holds the pushed values.
            GenericMessagePopup.instance.QueueMessage("Cannot connect to the network.  Press 'OK' to try again.", "OK", TryPushAgain);
        }

        private void TryPushAgain()
        {
            outfitApi.updateOutFit(m_currentOutfit.uuid, m_currentOutfit, SuccessfulPush, FailedPush, null, TELNELINGateway.instance.GetHeader());
        }

        private void SaveUUID(Message m)
        {
            // Storing the uuid lets the next Initialize take the Load path instead of creating
            // another outfit.
            SaveManager.Save(kOutfitUUID, m_currentOutfit.uuid, kSaveGameKey);
            TELNELINGateway.instance.playerInfo.HandleInitResponse(this, null);
            // This is the only place the flag is cleared, so isReady turns true only after a
            // successful fetch or create.
            m_isInitializing = false;
        }

        public void SetOutfitData(ref OutfitData data)
        {
            DeserializeCurrOutfit(m_currentOutfit, m_itemNames, ref data);
        }

        /// <summary>
        /// Static, so it can fill any OutfitData from any server outfit given the same slot name
        /// table. The colour string must hold "tint;additive" entries separated by "|".
        /// localOutfit.clothingColors needs at least as many entries as there are such parts.
        /// </summary>
        public static void DeserializeCurrOutfit(CurrentOutFit serverOutfit, string[] itemNames, ref OutfitData localOutfit)
        {
            Dictionary<string, object> outfit = serverOutfit.Serialize();

            // Update IDs
            for (int i = 0; i < itemNames.Length; i++)
            {
                // Crappy special case needed because "base" is too generic of a key to use and causes collision w/ "basenocolor"
                string key = itemNames[i];
                if (string.Compare(key, "base", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    key = "basenocolor";
                }

                if (outfit.ContainsKey(key))
                {
                    // The value is cast to string, so slot fields in the serialized outfit must
                    // hold strings.
                    localOutfit.clothingIDs[i] = (string)outfit[key];
                }
            }

            // Update colors
            string[] colors = ((string)outfit[kColorsKey]).Split('|');
            for (int i = 0; i < colors.Length; i++)
            {
                // Each entry needs both parts. For example, "1,0,0,1;0,0,0,0" gives a red tint at
                // full alpha and an all-zero additive.
                string[] components = colors[i].Split(';');
                localOutfit.clothingColors[i].Tint = DecodeColor(components[0]);
                localOutfit.clothingColors[i].Additive = DecodeColor(components[1]);
            }
        }

        /// <summary>
        /// Writes each colour pair as "tint;additive" and puts "|" between pairs but not after the
        /// last one. Two pairs give "t0;a0|t1;a1", and an empty array gives an empty string.
        /// </summary>
        private string EncodeColors(ItemColor[] colors)
        {
            string result = string.Empty;
            for (int i = 0; i < colors.Length; i++)
            {
                result += EncodeColors(colors[i].Tint);
                result += ";";
                result += EncodeColors(colors[i].Additive);
                if (i < colors.Length - 1)
                {
                    result += "|";
                }
            }

            return result;
        }

        private string EncodeColors(Color c)
        {
            string result = string.Empty;
            // Invariant culture keeps "." as the decimal mark. A value such as 0.5 therefore never
            // adds a comma, which would break the comma split in DecodeColor under locales that
            // use a comma decimal separator.
            result += c.r.ToString(CultureInfo.InvariantCulture);
            result += ",";
            result += c.g.ToString(CultureInfo.InvariantCulture);
            result += ",";
            result += c.b.ToString(CultureInfo.InvariantCulture);
            result += ",";
            result += c.a.ToString(CultureInfo.InvariantCulture);

            return result;
        }

        /// <summary>
        /// Expects at least four comma-separated parts. An empty part leaves that channel at 0,
        /// because new Color() starts with every channel at zero.
        /// </summary>
        private static Color DecodeColor(string encoded)
        {
            string[] components = encoded.Split(',');

            Color result = new Color();
            if (!string.IsNullOrEmpty(components[0]))
                result.r = float.Parse(components[0], CultureInfo.InvariantCulture);

            if (!string.IsNullOrEmpty(components[1]))
                result.g = float.Parse(components[1], CultureInfo.InvariantCulture);

            if (!string.IsNullOrEmpty(components[2]))
                result.b = float.Parse(components[2], CultureInfo.InvariantCulture);

            if (!string.IsNullOrEmpty(components[3]))
                result.a = float.Parse(components[3], CultureInfo.InvariantCulture);

            return result;
        }

        /// <summary>
        /// Every slot key is present with an empty string, so later PushData calls find each key
        /// through their ContainsKey checks.
        /// </summary>
        private CurrentOutFit DefaultOutfit()
        {
            return (CurrentOutFit)new Dictionary<string, object>()
            {
                { "uuid", string.Empty },
                { "basenocolor", string.Empty },
                { "head", string.Empty },
                { "eyes", string.Empty },
                { "eyebrows", string.Empty },
                { "eyeshadow", string.Empty },
                { "eyeoutline", string.Empty },
                { "nose", string.Empty },
                { "mouth", string.Empty },
                { "hair", string.Empty },
                { "hairaccessory", string.Empty },
                { "jacket", string.Empty },
                { "shirt", string.Empty },
                { "stockingaccessory", string.Empty },
                { "pants", string.Empty },
                { "shoes", string.Empty },
                { "bracelet", string.Empty },
                { "earring", string.Empty },
                { "ring", string.Empty },
                { "purse", string.Empty },
                { "glasses", string.Empty },
                { "neckaccessory", string.Empty },
                { "blush", string.Empty },
                { "skirt", string.Empty },
                { kColorsKey, GetDefaultColor() },
                { "createdAt", System.DateTime.UtcNow },
                { "updatedAt", System.DateTime.UtcNow },
            };
        }

        private string GetDefaultColor()
        {
            // One colour pair per TintType name, so the default string has that many "|"-separated
            // entries.
            int typeCount = Enum.GetNames(typeof(CustomizationTexture.TintType)).Length;
            ItemColor[] colors = new ItemColor[typeCount];
            for (int i = 0; i < typeCount; i++)
            {
                colors[i] = new ItemColor();
            }
            return EncodeColors(colors);
        }

        struct OutfitItemsColors
        {
            Color tint;
            Color additive;
        }
    }
}
