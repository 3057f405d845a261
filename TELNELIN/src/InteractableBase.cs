using UnityEngine;

/// <summary>
/// A room entity the player taps; a tap fires the interaction events of the object.
/// </summary>
public class InteractableBase : EntityBase
{
    // Save keys of the entity are built from this id (for example "<objectID> feeling").
    public string objectID;

    private bool m_canInteract = true;
    public virtual bool canInteract
    {
        get { return m_canInteract; }
        protected set { m_canInteract = value; }
    }

    public virtual void Interact()
    {
        if (canInteract)
        {
            FireInteractionEvents();
        }
    }
}
