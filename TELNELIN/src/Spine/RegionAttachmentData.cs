using System;

namespace Spine {
	/// <summary>
	/// This class is used in the skeleton data file dumping to serialize RegionAttachment instances.
	/// This way we do not have to serialize the original object which would bring in all internals of Bone and the like
	/// which in turn may contain plenty of data that is redundant to serialize/deserialize when thinking of Unity and
	/// e.g. Transform objects.
	/// </summary>
	[System.Serializable]
	public class RegionAttachmentData {
		public string name;
		public float x;
		public float y;
		public float rotation;
		public float width;
		public float height;

		public float regionOffsetX;
		public float regionOffsetY;
		public float regionWidth;
		public float regionHeight;
		public float regionOriginalWidth;
		public float regionOriginalHeight;
		/// <summary>
		/// Scale defaults to 1 and color to opaque white, so an instance that was never ingested
		/// applies an unscaled, untinted region.
		/// </summary>
		public float scaleX = 1f;
		public float scaleY = 1f;
		/// <summary>
		/// Ingest replaces these eight-element defaults with the attachment's own arrays rather
		/// than filling them.
		/// </summary>
		public float[] offset = new float[8];
		public float[] uvs = new float[8];
		public float r = 1f, g = 1f, b = 1f, a = 1f;

		public RegionAttachmentData () {
		}

		/// <summary>
		/// offset and uvs are assigned by reference, so the attachment shares this object's arrays.
		/// </summary>
		public void Apply (RegionAttachment output) {
			output.Name = name;
			output.x = x;
			output.y = y;
			output.scaleX = scaleX;
			output.scaleY = scaleY;
			output.width = width;
			output.height = height;
			output.regionOffsetX = regionOffsetX;
			output.regionOffsetY = regionOffsetY;
			output.regionWidth = regionWidth;
			output.regionHeight = regionHeight;
			output.regionOriginalWidth = regionOriginalWidth;
			output.regionOriginalHeight = regionOriginalHeight;
			output.offset = offset;
			output.uvs = uvs;
			output.r = r;
			output.g = g;
			output.b = b;
			output.a = a;
		}

		public void Ingest (RegionAttachment input) {
			name = input.Name;
			x = input.x;
			y = input.y;
			scaleX = input.scaleX;
			scaleY = input.scaleY;
			width = input.width;
			height = input.height;
			regionOffsetX = input.regionOffsetX;
			regionOffsetY = input.regionOffsetY;
			regionWidth = input.regionWidth;
			regionHeight = input.regionHeight;
			regionOriginalWidth = input.regionOriginalWidth;
			regionOriginalHeight = input.regionOriginalHeight;
			offset = input.offset;
			uvs = input.uvs;
			r = input.r;
			g = input.g;
			b = input.b;
			a = input.a;
		}
	}
}
