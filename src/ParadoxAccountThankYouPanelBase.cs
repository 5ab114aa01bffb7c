/*
 * Plays an optional fireworks particle system when the panel becomes visible. While it plays, it
 * keeps the fireworks drawing just above the "ModalEffect" sprite. Initialize finds that sprite
 * and collects the materials of the fireworks' child renderers once. Every frame while the
 * particles play, Update sets each material's render queue one higher than the sprite's material.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.IO;
using ColossalFramework.UI;
using UnityEngine;

public class ParadoxAccountThankYouPanelBase : ParadoxAccountModalPanelBase
{
	private Material[] m_FireworkMaterials;

	private UITextureSprite m_ReferenceSprite;

	public ParadoxAccountThankYouPanelBase()
	{
	}

	protected override void Initialize()
	{
		base.Initialize();
		this.m_ReferenceSprite = UIView.Find<UITextureSprite>("ModalEffect");
		// With no fireworks assigned, m_FireworkMaterials stays null, and the null checks in
		// Update and OnVisibilityChanged keep it from being read.
		if (this.m_Fireworks != null)
		{
			Renderer[] renderers = this.m_Fireworks.GetComponentsInChildren<Renderer>();
			this.m_FireworkMaterials = new Material[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
			{
				this.m_FireworkMaterials[i] = renderers[i].material;
			}
		}
	}

	protected override void OnVisibilityChanged(UIComponent comp, bool visible)
	{
		base.OnVisibilityChanged(comp, visible);
		if (visible && this.m_Fireworks != null)
		{
			this.m_Fireworks.Play();
		}
	}

	private void SetFireWorksRenderQueue(int renderQueue)
	{
		for (int i = 0; i < this.m_FireworkMaterials.Length; i++)
		{
			this.m_FireworkMaterials[i].renderQueue = renderQueue;
		}
	}

	private void Update()
	{
		if (this.m_Fireworks != null && this.m_Fireworks.isPlaying)
		{
			// The value is recomputed each frame, so it follows the sprite's queue if that
			// changes; for example, a sprite queue of 3000 gives every firework material 3001.
			this.SetFireWorksRenderQueue(this.m_ReferenceSprite.renderMaterial.renderQueue + 1);
		}
	}

	public UnityEngine.ParticleSystem m_Fireworks;
}
