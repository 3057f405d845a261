/// <summary>
/// Reaction of a component when the entity it sits on is interacted with or collected.
/// </summary>
public interface IInteractionEvent
{
    void FireEvent(EntityBase e);
}
