using System;
using System.Collections.Generic;

namespace elveNex
{
    /// <summary>
    /// The quest arcs (asset "QuestArcData"): each arc's id, first quest, whether it is a story arc
    /// and its place in the serving order.
    /// </summary>
    public class QuestArcData : AssetData
    {
        [Serializable]
        public class ArcData
        {
            public string arcID;
            public string startingQuest;
            public bool storyArc;
            public int order;
        }

        public List<ArcData> allArcData = new List<ArcData>();

        public void Sort()
        {
            allArcData.Sort((a, b) => a.order.CompareTo(b.order));
        }

        /// <summary>
        /// The first arc in serving order that is still remaining, or null.
        /// </summary>
        public string GetNextArc(HashSet<string> remainingArcs)
        {
            ArcData arc = allArcData.Find(x => remainingArcs.Contains(x.arcID));
            return arc != null ? arc.arcID : null;
        }

        public string GetStartingQuest(string arcID)
        {
            ArcData arc = Find(arcID);
            return arc != null ? arc.startingQuest : null;
        }

        public bool IsStoryArc(string arcID)
        {
            ArcData arc = Find(arcID);
            return arc != null && arc.storyArc;
        }

        public bool DoesArcExist(string arcID)
        {
            return Find(arcID) != null;
        }

        private ArcData Find(string arcID)
        {
            return allArcData.Find(x => string.Equals(x.arcID, arcID, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
