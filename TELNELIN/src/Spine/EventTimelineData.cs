using System;

namespace Spine {
	/***
	 * This class stores all EventTimelines
	 * */

	[System.Serializable]
	public class EventTimelineData {
		/***
		 * This variable stores all the frames
		 * */
		public float[] frames;
		/***
		 * This variable stores the eventobjects that need to be fired , when an event takes
		 * place
		 * */
		public Event[] events;
	
		/***
		 * This method applies the values of this EventTimelineData object to an EventTimeline object
		 * */		
		public void Apply (EventTimeline output){

			// Frames and the Event array are shared by reference; Event objects are not cloned, so
			// later changes show in both.
			output.frames = frames;
			output.Events = events;
		}

		/***
		 * This method reads out the values of an EventTimeline object
		 * */
		public void Ingest (EventTimeline input){

			frames = input.frames;
			events = input.Events;

		}
	}
}
