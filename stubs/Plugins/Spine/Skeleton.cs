// Stand-in for the skeletal-animation runtime's skeleton model (skeleton, slots, data, json reader, mix table):
// plain data holders; no animation is parsed or applied.
using System.Collections.Generic;

namespace Spine
{
    public class Atlas { }

    public class Animation
    {
        public string Name;
    }

    public class SlotData
    {
        public string name;
    }

    public class Slot
    {
        public SlotData data;
        public Attachment attachment;
    }

    public class SkeletonData
    {
        public List<Animation> Animations = new List<Animation>();
    }

    public class Skeleton
    {
        public SkeletonData Data;
        public List<Slot> slots = new List<Slot>();
    }

    public class SkeletonJson
    {
        public float Scale = 1f;
        public string jsonText;

        public SkeletonJson(Atlas atlas) { }

        public SkeletonData ReadSkeletonData()
        {
            return new SkeletonData();
        }
    }

    public class AnimationStateData
    {
        public float DefaultMix;
        public readonly SkeletonData skeletonData;
        // (from, to) animation names -> mix duration.
        public readonly Dictionary<(string, string), float> mixes = new Dictionary<(string, string), float>();

        public AnimationStateData(SkeletonData skeletonData)
        {
            this.skeletonData = skeletonData;
        }

        public void SetMix(string fromName, string toName, float duration)
        {
            mixes[(fromName, toName)] = duration;
        }
    }
}
