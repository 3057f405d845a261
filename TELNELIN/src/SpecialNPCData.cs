/*
 * An NPCData subclass that adds no members and inherits the outfit and icon fields.
 */
using UnityEngine;

public class SpecialNPCData : NPCData
{
}
