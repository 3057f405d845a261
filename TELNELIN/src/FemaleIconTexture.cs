/*
 * Subclasses IconTexture without adding members, so it only inherits the icon texture field.
 */
using UnityEngine;

public class FemaleIconTexture : IconTexture {
}
