using System;
using System.IO;

namespace Spine {
	/// <summary>
	/// This class is used in the skeleton data file dumping to serialize MeshAttachment instances.
	/// This way we do not have to serialize the original object which would bring in all internals of Bone and the like
	/// which in turn may contain plenty of data that is redundant to serialize/deserialize when thinking of Unity and
	/// e.g. Transform objects.
	/// </summary>
	[System.Serializable]
	public class MeshAttachmentData {
		public string name;
		public float[] vertices;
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
		/// Color defaults to opaque white when nothing has been ingested.
		/// </summary>
		public float r = 1f;
		public float g = 1f;
		public float b = 1f;
		public float a = 1f;

		public MeshAttachmentData () {
		}

		/// <summary>
		/// Every field is copied, including color and Path; vertices, uvs, regionUVs and triangles
		/// are assigned by reference, so both objects share them.
		/// </summary>
		public void Apply (MeshAttachment output) {
			output.Name = name;
			output.vertices = vertices;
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

		public void Ingest (MeshAttachment input) {
			name = input.Name;
			vertices = input.vertices;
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
