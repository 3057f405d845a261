// Stand-in for the skeletal-animation runtime's EventTimeline (the rest of the runtime stand-in is in
// stubs/Plugins/Spine): it holds the game's own Spine.Event, so it is compiled beside it.
namespace Spine {
	public class EventTimeline : Timeline {
		public float[] frames;
		public Event[] Events;
	}
}
