/*
 * Fades the sprite renderers of a decal object by setting their alpha from the fade timer each
 * time ChangeDecalInternal runs. For Change decals it also fades the renderers of a second,
 * alternate object. Start collects the renderers once, after the base Start, and skips this when
 * hasChanged is already set. The base ChangeDecalInternal runs after the alphas are written.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteDecal : ActionPointDecal
{
    List<SpriteRenderer> m_decalSprites = new List<SpriteRenderer>();
    List<SpriteRenderer> m_altDecalSprites = new List<SpriteRenderer>();

    protected override void Start()
    {
        base.Start();

        // Grab the renderers
        if (!hasChanged)
        {
            // The root renderer is taken first, and then every renderer under the object is added
            // to the same list.
            SpriteRenderer renderer = m_decalObject.GetComponent<SpriteRenderer>();

            if (renderer != null)
                m_decalSprites.Add(renderer);

            SpriteRenderer[] childRenderers = m_decalObject.GetComponentsInChildren<SpriteRenderer>();

            if (childRenderers != null && childRenderers.Length > 0)
                m_decalSprites.AddRange(childRenderers);

            if (m_type == Type.Change)
            {
                SpriteRenderer altRenderer = m_altDecalObject.GetComponent<SpriteRenderer>();

                if (altRenderer != null)
                    m_altDecalSprites.Add(altRenderer);

                SpriteRenderer[] altChildRenderers = m_altDecalObject.GetComponentsInChildren<SpriteRenderer>();

                if (altChildRenderers != null && altChildRenderers.Length > 0)
                    m_altDecalSprites.AddRange(altChildRenderers);
            }
        }
    }

    protected override void ChangeDecalInternal()
    {
        for (int i=0; i < m_decalSprites.Count; i++)
        {
            Color tempColor = m_decalSprites[i].color;

            // For Entering, alpha rises with the timer, so timer 0.25 of time 1.0 gives 0.25. For
            // any other type it falls, giving 0.75 at the same point.
            if (m_type == Type.Entering)
                tempColor.a = m_fadeTimer / m_fadeTime;
            else
                tempColor.a = 1.0f - (m_fadeTimer / m_fadeTime);

            m_decalSprites[i].color = tempColor;
        }

        // For Change decals the alternate sprites fade in while the main sprites fade out, so the
        // two objects cross-fade.
        if (m_type == Type.Change)
        {
            for (int i = 0; i < m_altDecalSprites.Count; i++)
            {
                Color tempColor = m_altDecalSprites[i].color;

                tempColor.a = m_fadeTimer / m_fadeTime;

                m_altDecalSprites[i].color = tempColor;
            }
        }

        base.ChangeDecalInternal();
    }
}
