using System;

namespace Spine {
	/// <summary>
	/// This class is used in the skeleton data file dumping to serialize BoundingBoxAttachment instances.
	/// This way we do not have to serialize the original object which would bring in all internals of Bone and the like
	/// which in turn may contain plenty of data that is redundant to serialize/deserialize when thinking of Unity and
	/// e.g. Transform objects.
	/// </summary>
	[System.Serializable]
	public class BoundingBoxAttachmentData {
		public string name;
		public float[] vertices;

		public BoundingBoxAttachmentData () {
		}

		/// <summary>
		/// Arrays are assigned by reference, so the attachment and this object share one vertices
		/// array afterwards.
		/// </summary>
		public void Apply (BoundingBoxAttachment output) {
			output.Name = name;
			output.vertices = vertices;
		}

		public void Ingest (BoundingBoxAttachment input) {
			name = input.Name;
			vertices = input.vertices;
		}
	}
}
