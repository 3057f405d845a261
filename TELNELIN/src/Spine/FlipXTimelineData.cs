using System;

namespace Spine {
	/// <summary>
	/// This class is used in the skeleton data file dumping to serialize FlipXTimeline instances.
	/// This way we do not have to serialize the original object which would bring in all internals of Bone and the like
	/// which in turn may contain plenty of data that is redundant to serialize/deserialize when thinking of Unity and
	/// e.g. Transform objects.
	/// </summary>
	[System.Serializable]
	public class FlipXTimelineData {
		public int boneIndex;
		public float[] frames;

		/// <summary>
		/// No curves are kept for this timeline; only the bone index and the shared frames array
		/// are transferred.
		/// </summary>
		public void Apply (FlipXTimeline output)
		{
			output.boneIndex = boneIndex;
			output.frames = frames;
		}

		public void Ingest (FlipXTimeline input)
		{
			boneIndex = input.boneIndex;
			frames = input.frames;
		}
	}
}
