using System;
using System.IO;

namespace Spine {
	/// <summary>
	/// This class stores all DrawOrderTimelines
	/// </summary>
	[System.Serializable]
	public class DrawOrderTimelineData {
		/// <summary>
		/// This variable stores the frames
		/// </summary>
		public float[] frames;
		/// <summary>
		/// This variable stores the drawOrderData
		/// </summary>
		public byte[] drawOrderData;
	
		/// <summary>
		/// This method applies the drawOrder values to a given DrawOrderTimeline 
		/// </summary>
		/// <param name="output">DrawOrderTimeline to apply the values</param>
		public void Apply (DrawOrderTimeline output) {

			output.frames = frames;
			// WriteDrawOrders decodes the byte array back into one int array per key frame.
			output.DrawOrders = WriteDrawOrders(drawOrderData);
		}

		/// <summary>
		/// This method reads out the drawOrder values from a given timeline
		/// </summary>
		/// <param name="input">DrawOrderTimeline to read out</param>
		public void Ingest (DrawOrderTimeline input) {

			frames = input.frames;
			drawOrderData = ReadDrawOrders(input.DrawOrders);

		}

		/// <summary>
		/// Reads the layout ReadDrawOrders writes; a key frame stored with count zero comes back as
		/// null.
		/// </summary>
		private int[][] WriteDrawOrders(byte[] data){
			int[][] result;

			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader b = new BinaryReader(ms)){
				int keyFrameCount = b.ReadInt32();
				result = new int[keyFrameCount][];

				for (int i = 0; i != keyFrameCount; i++) {
					int drawOrderCount = b.ReadInt32();
					result[i] = drawOrderCount == 0 ? null : new int[drawOrderCount];
					for (int n = 0; n != drawOrderCount; n++) {
						result[i][n] = b.ReadInt32();
					}
				}
			}
			return result;
		}

		private byte[] ReadDrawOrders(int[][] drawOrders) {
			// As our data can vary very much, dynamic memory allocation is necessary
			// to save all neccessary data. To get over this Problem, we save the data in a byte array,
			// which is read back by WriteDrawOrders().
			int bufferSize = 4;
			// A null key frame still costs a 4-byte count. Example: [[0, 2, 1], null] needs 4 + (4
			// + 12) + 4 = 24 bytes.
			for(int i = 0; i != drawOrders.Length; ++i) {
				bufferSize += 4; // Number of ints, could be zero
				if (drawOrders[i] != null)
					bufferSize += 4 * drawOrders[i].Length;
			}
			// The fixed array backs a non-expandable stream, so this size must equal the bytes
			// written.
			byte[] result = new byte[bufferSize];
			using (MemoryStream ms = new MemoryStream(result))
			using (BinaryWriter b = new BinaryWriter(ms)) {
				b.Write(drawOrders.Length);
				for(int i = 0; i != drawOrders.Length; ++i) {
					// Null is written as count 0, which WriteDrawOrders reads back as null.
					if (drawOrders[i] != null) {
						b.Write(drawOrders[i].Length);
						for(int n = 0; n != drawOrders[i].Length; ++n)
							b.Write(drawOrders[i][n]);
					}
					else
						b.Write(0);
				}
			}
			return result;
		}
	}
}
