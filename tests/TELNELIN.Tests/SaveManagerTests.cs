/*
 * Writes values of several kinds into four named save files: an enum, a long, a date, a list, a
 * dictionary, a bool array and a message record. It flushes them to disk and reads them back from
 * a copy of the folder. Each load must match what was saved, a missing key must return the given
 * default, and a key saved in one file must not be found in another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace TELNELIN.Tests
{
    public class SaveManagerTests
    {
        [Fact]
        public void SavedValuesComeBackFromTheFile()
        {
            // A new folder under the temp path on each run, so no earlier save can be read.
            string first = Path.Combine(Path.GetTempPath(), "telnelin-save-" + Guid.NewGuid());
            Application.persistentDataPath = first;
            var record = new VALNEBEXManager.GenericMessageSaveObject { m_messageID = "welcome", m_messageType = (VALNEBEXManager.GenericMessageType)1 };
            var when = new DateTime(2026, 12, 13, 9, 30, 0, DateTimeKind.Utc);
            SaveManager.Save("Rank", Wallet.SpiritRank.Champion, "savefile");
            SaveManager.Save("NextEnergy", 639327964938779042L, "savefile");
            SaveManager.Save("LastActive", when, "des");
            SaveManager.Save("Seen", new List<string> { "a", "b" }, "des");
            SaveManager.Save("Counts", new Dictionary<string, int> { { "x", 3 } }, "questSave");
            SaveManager.Save("Flags", new[] { true, false }, "UserPrefs");
            SaveManager.Save("Message", record, "UserPrefs");
            // Flushes the held values to files; without this step there would be nothing to copy.
            SaveManager.WriteToDisk();

            // A second folder with the same files is read from disk, not from what is held in memory.
            string second = first + "-copy";
            Directory.CreateDirectory(second);
            foreach (string file in Directory.GetFiles(first)) File.Copy(file, Path.Combine(second, Path.GetFileName(file)));
            Application.persistentDataPath = second;

            Assert.Equal(Wallet.SpiritRank.Champion, SaveManager.Load<Wallet.SpiritRank>("Rank", "savefile"));
            Assert.Equal(639327964938779042L, SaveManager.Load<long>("NextEnergy", "savefile"));
            // ToUniversalTime puts the loaded date in the same kind as the saved one before they
            // are compared.
            Assert.Equal(when, SaveManager.Load<DateTime>("LastActive", "des").ToUniversalTime());
            Assert.Equal(new List<string> { "a", "b" }, SaveManager.Load<List<string>>("Seen", "des"));
            Assert.Equal(3, SaveManager.Load<Dictionary<string, int>>("Counts", "questSave")["x"]);
            Assert.Equal(new[] { true, false }, SaveManager.Load<bool[]>("Flags", "UserPrefs"));
            var loaded = SaveManager.Load<VALNEBEXManager.GenericMessageSaveObject>("Message", "UserPrefs");
            Assert.Equal("welcome", loaded.m_messageID);
            Assert.Equal(record.m_messageType, loaded.m_messageType);
            // No "Missing" key was saved, so the given default of 7 comes back.
            Assert.Equal(7, SaveManager.LoadOrGetDefault("Missing", 7, "savefile"));
            // "Rank" was saved in "savefile", not "des", because keys are looked up per file.
            Assert.False(SaveManager.HasData("Rank", "des"));
        }
    }
}
