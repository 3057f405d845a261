using System;
using System.IO;

namespace Spine {
	/// <summary>
	/// This class is used in the skeleton data file dumping to serialize SkinnedMeshAttachment instances.
	/// This way we do not have to serialize the original object which would bring in all internals of Bone and the like
	/// which in turn may contain plenty of data that is redundant to serialize/deserialize when thinking of Unity and
	/// e.g. Transform objects.
	/// </summary>
	[System.Serializable]
	public class SkinnedMeshAttachmentData {
		public string name;
		public int[] bones;
		public float[] weights;
		public float[] uvs;
		public float[] regionUVs;
		public int[] triangles;
		public float regionOffsetX;
		public float regionOffsetY;
		public float regionWidth;
		public float regionHeight;
		public float regionOriginalWidth;
		public float regionOriginalHeight;
		public string Path;
		/// <summary>
		/// Color defaults to opaque white until Ingest overwrites it.
		/// </summary>
		public float r = 1f, g = 1f, b = 1f, a = 1f;

		public SkinnedMeshAttachmentData () {
		}

		/// <summary>
		/// bones, weights, uvs, regionUVs and triangles are assigned by reference; a later edit
		/// through either object shows in both.
		/// </summary>
		public void Apply (SkinnedMeshAttachment output) {
			output.Name = name;
			output.bones = bones;
			output.weights = weights;
			output.uvs = uvs;
			output.regionUVs = regionUVs;
			output.triangles = triangles;
			output.regionOffsetX = regionOffsetX;
			output.regionOffsetY = regionOffsetY;
			output.regionWidth = regionWidth;
			output.regionHeight = regionHeight;
			output.regionOriginalWidth = regionOriginalWidth;
			output.regionOriginalHeight = regionOriginalHeight;
			output.r = r;
			output.g = g;
			output.b = b;
			output.a = a;
			output.Path = Path;
		}

		public void Ingest (SkinnedMeshAttachment input) {
			name = input.Name;
			bones = input.bones;
			weights = input.weights;
			uvs = input.uvs;
			regionUVs = input.regionUVs;
			triangles = input.triangles;
			regionOffsetX = input.regionOffsetX;
			regionOffsetY = input.regionOffsetY;
			regionWidth = input.regionWidth;
			regionHeight = input.regionHeight;
			regionOriginalWidth = input.regionOriginalWidth;
			regionOriginalHeight = input.regionOriginalHeight;
			r = input.r;
			g = input.g;
			b = input.b;
			a = input.a;
			Path = input.Path;
		}
	}
}
