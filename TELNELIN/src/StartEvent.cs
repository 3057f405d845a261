/*
 * An interaction event whose FireEvent has no effect and ignores the entity passed in.
 */
using UnityEngine;

public class StartEvent : IInteractionEvent {
	
	public void FireEvent(EntityBase e){
		//Do nothing
	}
}
