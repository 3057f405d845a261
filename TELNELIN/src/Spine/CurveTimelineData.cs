/*
 * Copies animation timeline fields between runtime timelines and serializable holder objects:
 * Ingest reads a timeline's fields into the holder, and Apply writes them back onto a timeline.
 * CurveTimelineData carries the shared curves array, and each subclass calls the base method
 * before handling its own index and frames. Arrays are assigned by reference, so a holder and its
 * timeline share the same instances. FFDTimelineData alone reshapes data, packing its jagged
 * per-frame vertex arrays into one byte array.
 */
using System;
using System.IO;

namespace Spine {
	/// <summary>
	/// Base class for serializing curve timelines; it stores the curve data shared by all of them.
	/// See class doc of <see cref="BoundingBoxAttachmentData"/>.
	/// </summary>
	[System.Serializable]
	public class CurveTimelineData {
		public float[] curves;

		/// <summary>
		/// Subclass Apply methods call this first, so curves travel along with their own fields.
		/// </summary>
		public virtual void Apply (CurveTimeline output) {
			output.curves = curves;
		}

		public virtual void Ingest (CurveTimeline input) {
			curves = input.curves;
		}
	}

	[System.Serializable]
	public class RotationTimelineData : CurveTimelineData {
		public int boneIndex;
		public float[] frames;

		public void Apply (RotateTimeline output) {
			base.Apply(output);
			output.boneIndex = boneIndex;
			output.frames = frames;
		}

		public void Ingest (RotateTimeline input) {
			base.Ingest(input);
			boneIndex = input.boneIndex;
			frames = input.frames;
		}
	}

	[System.Serializable]
	public class TranslationTimelineData : CurveTimelineData {
		public int boneIndex;
		public float[] frames;

		public void Apply (TranslateTimeline output) {
			base.Apply(output);
			output.boneIndex = boneIndex;
			output.frames = frames;
		}

		public void Ingest (TranslateTimeline input) {
			base.Ingest(input);
			boneIndex = input.boneIndex;
			frames = input.frames;
		}
	}

	[System.Serializable]
	public class ColorTimelineData : CurveTimelineData {
		public int slotIndex;
		public float[] frames;

		public void Apply (ColorTimeline output) {
			base.Apply(output);
			output.slotIndex = slotIndex;
			output.frames = frames;
		}

		public void Ingest (ColorTimeline input) {
			base.Ingest(input);
			slotIndex = input.slotIndex;
			frames = input.frames;
		}
	}

	[System.Serializable]
	public class FFDTimelineData : CurveTimelineData {
		public string skinName = string.Empty;
		public string attachmentName = string.Empty;
		public int slotIndex;
		public float[] frames;
		public byte[] vertexData;

		public void Apply (FFDTimeline output) {
			base.Apply(output);
			output.slotIndex = slotIndex;
			output.frames = frames;
			output.skinName = skinName;
			output.attachmentName = attachmentName;
			// vertexData must hold the layout WriteFrameVertices produces, because the reader
			// trusts every count stored in it.
			output.Vertices = ReadFrameVertices(vertexData);
		}

		public void Ingest (FFDTimeline input) {
			base.Ingest(input);
			slotIndex = input.slotIndex;
			frames = input.frames;
			skinName = input.skinName;
			attachmentName = input.attachmentName;
			vertexData = WriteFrameVertices(input.Vertices);
		}

		/// <summary>
		/// See <see cref="DrawOrderTimelineData.ReadDrawOrders"/>.
		/// </summary>
		public byte[] WriteFrameVertices (float[][] frameVertices) {
			// The size is exact because BinaryWriter writes each Int32 and Single in 4 bytes. For
			// example, two frames of 3 and 0 floats need 4 + (4 + 12) + (4 + 0) = 24 bytes.
			int bufferSize = 4;
			for (int i = 0; i != frameVertices.Length; ++i) {
				bufferSize += 4; // Number of floats, could be zero
				bufferSize += frameVertices[i].Length * 4;
			}
			byte[] result = new byte[bufferSize];
			using (MemoryStream ms = new MemoryStream(result))
			using (BinaryWriter b = new BinaryWriter(ms)) {
				// The layout is the frame count, then for each frame its float count followed by
				// those floats. An empty frame is written as just a zero count.
				b.Write(frameVertices.Length);
				for (int i = 0; i != frameVertices.Length; ++i) {
					b.Write(frameVertices[i].Length);
					for (int n = 0; n != frameVertices[i].Length; ++n)
						b.Write(frameVertices[i][n]);
				}
			}
			return result;
		}

		/// <summary>
		/// See <see cref="DrawOrderTimelineData.WriteDrawOrders"/>.
		/// </summary>
		public float[][] ReadFrameVertices (byte[] frameVerticeData) {
			float[][] result;
			using (MemoryStream ms = new MemoryStream(frameVerticeData))
			using (BinaryReader r = new BinaryReader(ms)) {
				// Reads in the same order the values were written. Each inner array is sized from
				// its stored count, so a frame written with count zero comes back as an empty
				// array.
				int frameCount = r.ReadInt32();
				result = new float[frameCount][];
				for (int i = 0; i != frameCount; ++i) {
					int vertexCount = r.ReadInt32();
					result[i] = new float[vertexCount];
					for (int n = 0; n != vertexCount; ++n)
						result[i][n] = r.ReadSingle();
				}
			}
			return result;
		}
	}

	[System.Serializable]
	public class IKConstraintTimelineData : CurveTimelineData {
		public int ikConstraintIndex;
		public float[] frames;

		/// <summary>
		/// As in the other subclasses, curves are set by the base call and only the index and
		/// frames are set here.
		/// </summary>
		public void Apply (IkConstraintTimeline output) {
			base.Apply(output);
			output.ikConstraintIndex = ikConstraintIndex;
			output.frames = frames;
		}

		public void Ingest (IkConstraintTimeline input) {
			base.Ingest(input);
			ikConstraintIndex = input.ikConstraintIndex;
			frames = input.frames;
		}
	}
}
