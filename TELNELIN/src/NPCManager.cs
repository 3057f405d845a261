/*
 * Declares an empty subclass of UniqueAndPersistent with no members of its own.
 */
using UnityEngine;

public class NPCManager : UniqueAndPersistent
{
}
