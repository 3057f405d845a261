using System;

namespace Spine {
	/// <summary>
	/// This class stores all Attachment Timelines
	/// </summary>
	[System.Serializable]
	public class AttachmentTimelineData {
		/// <summary>
		/// This variable stores the slot index
		/// </summary>
		public int slotIndex;
		/// <summary>
		/// This variable stores the frames
		/// </summary>
		public float[] frames;
		/// <summary>
		/// This variable stores the Attachmentnames
		/// </summary>
		public string[] attachmentnames;
		
		/// <summary>
		/// This method applies the attachment values to an AttachmentTimeline 
		/// </summary>
		/// <param name="output">AttachmentTimeline to apply the values</param>
		public void Apply (AttachmentTimeline output){

			// Arrays are assigned by reference, so frames and attachment names stay shared with
			// the timeline instead of being copied.
			output.slotIndex = slotIndex;
			output.frames = frames;
			output.Attachmentnames = attachmentnames;
		}

		/// <summary>
		/// This method reads out the attachment values from a given timeline
		/// </summary>
		/// <param name="input">AttachmentTimeline to read out</param>
		public void Ingest (AttachmentTimeline input){

			// Reads back the same three fields Apply writes, in the same form.
			slotIndex = input.slotIndex;
			frames = input.frames;
			attachmentnames = input.Attachmentnames;

		}
	}
}
