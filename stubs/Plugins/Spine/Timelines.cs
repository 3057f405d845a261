// Stand-in for the skeletal-animation runtime's timelines: the key-frame fields the game's serialised copies
// read and write. (EventTimeline holds the game's own Spine.Event, so it lives beside it in the game's Spine folder.)
namespace Spine
{
    public interface Timeline { }

    public abstract class CurveTimeline : Timeline
    {
        public float[] curves;
    }

    public class RotateTimeline : CurveTimeline
    {
        public int boneIndex;
        public float[] frames;
    }

    public class TranslateTimeline : CurveTimeline
    {
        public int boneIndex;
        public float[] frames;
    }

    public class ColorTimeline : CurveTimeline
    {
        public int slotIndex;
        public float[] frames;
    }

    public class FFDTimeline : CurveTimeline
    {
        public int slotIndex;
        public float[] frames;
        public string skinName, attachmentName;
        public float[][] Vertices;
    }

    public class IkConstraintTimeline : CurveTimeline
    {
        public int ikConstraintIndex;
        public float[] frames;
    }

    public class AttachmentTimeline : Timeline
    {
        public int slotIndex;
        public float[] frames;
        public string[] Attachmentnames;
    }

    public class DrawOrderTimeline : Timeline
    {
        public float[] frames;
        public int[][] DrawOrders;
    }

    public class FlipXTimeline : Timeline
    {
        public int boneIndex;
        public float[] frames;
    }
}
