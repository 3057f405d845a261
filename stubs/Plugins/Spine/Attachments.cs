// Stand-in for the skeletal-animation runtime's attachments: the fields the game's serialised copies read and write.
namespace Spine
{
    public class Attachment
    {
        /// <summary>
        /// Name is a plain settable field with no constructor here, unlike the Spine runtime, whose
        /// attachments take their name in a constructor that throws on null.
        /// </summary>
        public string Name;
    }

    public class BoundingBoxAttachment : Attachment
    {
        public float[] vertices;
    }

    public class RegionAttachment : Attachment
    {
        public float x, y, scaleX = 1f, scaleY = 1f, width, height;
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
        public float[] offset = new float[8], uvs = new float[8];
        public float r = 1f, g = 1f, b = 1f, a = 1f;
    }

    public class MeshAttachment : Attachment
    {
        public float[] vertices, uvs, regionUVs;
        public int[] triangles;
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public string Path;
    }

    public class SkinnedMeshAttachment : Attachment
    {
        public int[] bones;
        public float[] weights, uvs, regionUVs;
        public int[] triangles;
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public string Path;
    }
}
