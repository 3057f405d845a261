/*
 * Records which environment variations each quest should turn on, as a flat list of quest ID and
 * variation pairs. Quest IDs are matched ignoring case under the invariant culture.
 */
using System;
using System.Collections.Generic;

namespace elveNex {
    public class GameQuestEnvironments {
        public List<EnvironmentData> environmentVariations = new List<EnvironmentData>();

        /// <summary>
        /// Appends without checking for an existing pair, so repeated pairs stay in the list.
        /// </summary>
        public void SetEnvironmentVariation(string questID, string environmentVariation) {
            EnvironmentData tempEnv = new EnvironmentData();
            tempEnv.questID = questID;
            tempEnv.environmentVariation = environmentVariation;
            environmentVariations.Add(tempEnv);
        }

        public void ResetEnvironments(string questID) {
            // Removes every pair for the quest and leaves other quests untouched.
            environmentVariations.RemoveAll(x => string.Equals(x.questID, questID, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns a new set, so duplicate pairs collapse; an unknown quest gives an empty set.
        /// </summary>
        public HashSet<string> GetEnvironmentVariationsForQuest(string questID) {
            List<EnvironmentData> foundData = environmentVariations.FindAll(x => string.Equals(x.questID, questID, StringComparison.InvariantCultureIgnoreCase));
            HashSet<string> environmentsToActivate = new HashSet<string>();
            for(int i=0; i != foundData.Count; i++) {
                environmentsToActivate.Add(foundData[i].environmentVariation);
            }
            return environmentsToActivate;
        }

        public void Reset() {
            environmentVariations.Clear();
        }

        public class EnvironmentData {
            public string questID = String.Empty;
            public string environmentVariation = string.Empty;
        }
    }
}
