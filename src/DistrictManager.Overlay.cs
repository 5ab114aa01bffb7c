/*
 * Renders the district and park map overlays and their name labels, keeps two color textures per
 * layer in step with the cell grids, and tracks loaded policies, campus year-end reports and
 * custom names. Edits report changed cells through AreaModified or ParksAreaModified, which grow a
 * dirty rectangle under m_modifyLock. UpdateDistrictTexture and UpdateParkTexture take and reset
 * that rectangle under the same lock, then UpdateTexture turns each cell's four weighted district
 * numbers into pixels through AddDistrictColor1 and AddDistrictColor2. BeginOverlayImpl binds
 * those textures to the shared area material, putting the shown layer in the A slots, and
 * EndOverlayImpl then draws the name and icon meshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.IO;
using ColossalFramework.Plugins;
using ColossalFramework.Threading;
using ColossalFramework.UI;
using ColossalFramework.Math;
using ColossalFramework.Packaging;

using UnityEngine;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager
{
	/// <summary>
	/// Draws a flat rectangle on the ground around a label, aligned with the camera's horizontal
	/// right axis and padded by 10 units per side pair. The scale grows with camera distance: at
	/// distance 0 it is 0.1, and at 1000 it is 0.45 + 0.1 / 2 = 0.5, so a (100, 20) label gets half
	/// extents of 27.5 by 7.5.
	/// </summary>
	private void RenderHighlight(RenderManager.CameraInfo cameraInfo, Color color, Vector3 position, Vector2 size)
	{
		float distance = Vector3.Distance(position, cameraInfo.m_position);
		float scale = (distance * 0.00045f) + (0.1f / (1f + (distance * 0.001f)));
		// The camera right vector is flattened onto XZ before normalizing so the quad lies flat,
		// and b is that axis turned 90 degrees within the ground plane.
		Vector3 a = Vector3.Normalize(new Vector3(cameraInfo.m_right.x, 0f, cameraInfo.m_right.z));
		Vector3 b = new Vector3(-a.z, 0f, a.x);
		a *= (size.x + 10f) * 0.5f * scale;
		b *= (size.y + 10f) * 0.5f * scale;
		Quad3 quad;
		quad.a = position - a - b;
		quad.b = position + a - b;
		quad.c = position + a + b;
		quad.d = position - a + b;
		Singleton<ToolManager>.instance.m_drawCallData.m_overlayCalls++;
		Singleton<RenderManager>.instance.OverlayEffect.DrawQuad(cameraInfo, color, quad, position.y, position.y, true, true);
	}

	/// <summary>
	/// Index 0 leaves alpha untouched; otherwise the district's stored label position and size feed
	/// the shared static check.
	/// </summary>
	public void CheckOverlayAlpha(RenderManager.CameraInfo cameraInfo, byte district, ref float alpha)
	{
		if (district == 0)
		{
			return;
		}
		Vector3 nameLocation = m_districts.m_buffer[district].m_nameLocation;
		Vector2 nameSize = m_districts.m_buffer[district].m_nameSize;
		CheckOverlayAlpha(cameraInfo, ref alpha, nameLocation, nameSize);
	}

	/// <summary>
	/// Same as the district version but reads the park buffer; park 0 leaves alpha untouched.
	/// </summary>
	public void CheckParkOverlayAlpha(RenderManager.CameraInfo cameraInfo, byte park, ref float alpha)
	{
		if (park == 0)
		{
			return;
		}
		Vector3 nameLocation = m_parks.m_buffer[park].m_nameLocation;
		Vector2 nameSize = m_parks.m_buffer[park].m_nameSize;
		CheckOverlayAlpha(cameraInfo, ref alpha, nameLocation, nameSize);
	}

	private static void CheckOverlayAlpha(RenderManager.CameraInfo cameraInfo, ref float alpha, Vector3 position, Vector2 size)
	{
		float distance = Vector3.Distance(position, cameraInfo.m_position);
		float scale = (distance * 0.00045f) + (0.1f / (1f + (distance * 0.001f)));
		// Uses the same distance scale as RenderHighlight on the smaller padded side. For size
		// (100, 20) at distance 1000, halfSize = 30 * 0.5 * 0.5 = 7.5, and sqrt(7.5) is about
		// 2.74, which caps alpha near 0.73.
		float halfSize = Mathf.Min(size.x + 10f, size.y + 10f) * scale * 0.5f;
		// Only ever lowers alpha. The cap is 2 / sqrt(halfSize), so halfSize = 16 caps it at 0.5,
		// and halfSize <= 4 leaves any alpha up to 1 unchanged.
		alpha = Mathf.Min(alpha, 2f / Mathf.Max(1f, Mathf.Sqrt(halfSize)));
	}

	/// <summary>
	/// Both branches draw the same material, with the texture pairs and colors swapped, so the A
	/// slots always hold the layer being shown and the B slots the other one. The district branch
	/// wins when districts are visible, or when the district info view is on and parks are hidden;
	/// otherwise the park branch runs if parks or park info are shown.
	/// </summary>
	protected override void BeginOverlayImpl(RenderManager.CameraInfo cameraInfo)
	{
		if (m_districtsVisible || (m_districtsInfoVisible && (!m_parksVisible)))
		{
			if (m_areaMaterial != null)
			{
				m_areaMaterial.SetTexture(ID_DistrictsA1, m_districtTexture1);
				m_areaMaterial.SetTexture(ID_DistrictsA2, m_districtTexture2);
				m_areaMaterial.SetTexture(ID_DistrictsB1, m_parkTexture1);
				m_areaMaterial.SetTexture(ID_DistrictsB2, m_parkTexture2);
				// Any active info mode switches all four colors to their info-view variants.
				bool infoViewActive = Singleton<InfoManager>.instance.CurrentMode != InfoManager.InfoMode.None;
				m_areaMaterial.SetColor(ID_EdgeColorA, (!infoViewActive) ? m_properties.m_districtEdgeColor : m_properties.m_districtEdgeColorInfo);
				m_areaMaterial.SetColor(ID_AreaColorA, (!infoViewActive) ? m_properties.m_districtAreaColor : m_properties.m_districtAreaColorInfo);
				m_areaMaterial.SetColor(ID_EdgeColorB, (!infoViewActive) ? m_properties.m_parkEdgeColor : m_properties.m_parkEdgeColorInfo);
				m_areaMaterial.SetColor(ID_AreaColorB, (!infoViewActive) ? m_properties.m_parkAreaColor : m_properties.m_parkAreaColorInfo);
				Vector4 value = default(Vector4);
				value.z = 0.00010172526f;
				value.x = 0.5f;
				value.y = 0.5f;
				// w is 1 only while a district highlight is set (index above 0), and 0 otherwise.
				value.w = ((m_highlightDistrict <= 0) ? 0f : 1f);
				m_areaMaterial.SetVector(ID_DistrictMapping, value);
				// The highlight colors use the same bit-per-channel encoding that UpdateTexture
				// writes into the textures, built from neutral 128 grey at full weight 255;
				// Mathf.Max clamps a negative highlight index to 0 before the byte cast.
				Color32 color = new Color32(128, 128, 128, 128);
				Color32 color2 = new Color32(128, 128, 128, 128);
				AddDistrictColor1((byte)Mathf.Max(0, m_highlightDistrict), 255, ref color);
				AddDistrictColor2((byte)Mathf.Max(0, m_highlightDistrict), DistrictPolicies.Policies.None, 255, inArea: true, ref color2);
				m_areaMaterial.SetColor(ID_Highlight1, color);
				m_areaMaterial.SetColor(ID_Highlight2, color2);
				// Only the district branch can enable this keyword; the park branch below always
				// disables it.
				if (m_highlightPolicy != DistrictPolicies.Policies.None)
				{
					m_areaMaterial.EnableKeyword("POLICYTOOL_ON");
				}
				else
				{
					m_areaMaterial.DisableKeyword("POLICYTOOL_ON");
				}
				// The bounds are centered at height 512 with a height of 1024, and each axis is
				// enlarged by one unit.
				Vector3 center = new Vector3(0f, 512f, 0f);
				Vector3 size = new Vector3(9830.4f, 1024f, 9830.4f);
				Bounds bounds = new Bounds(center, size + Vector3.one);
				Singleton<DistrictManager>.instance.m_drawCallData.m_overlayCalls++;
				Singleton<RenderManager>.instance.OverlayEffect.DrawEffect(cameraInfo, m_areaMaterial, 0, bounds);
			}
		}
		else if ((m_parksVisible || m_parksInfoVisible) && m_areaMaterial != null)
		{
			m_areaMaterial.SetTexture(ID_DistrictsA1, m_parkTexture1);
			m_areaMaterial.SetTexture(ID_DistrictsA2, m_parkTexture2);
			m_areaMaterial.SetTexture(ID_DistrictsB1, m_districtTexture1);
			m_areaMaterial.SetTexture(ID_DistrictsB2, m_districtTexture2);
			bool infoViewActive = Singleton<InfoManager>.instance.CurrentMode != InfoManager.InfoMode.None;
			m_areaMaterial.SetColor(ID_EdgeColorA, (!infoViewActive) ? m_properties.m_parkEdgeColor : m_properties.m_parkEdgeColorInfo);
			m_areaMaterial.SetColor(ID_AreaColorA, (!infoViewActive) ? m_properties.m_parkAreaColor : m_properties.m_parkAreaColorInfo);
			m_areaMaterial.SetColor(ID_EdgeColorB, (!infoViewActive) ? m_properties.m_districtEdgeColor : m_properties.m_districtEdgeColorInfo);
			m_areaMaterial.SetColor(ID_AreaColorB, (!infoViewActive) ? m_properties.m_districtAreaColor : m_properties.m_districtAreaColorInfo);
			Vector4 value2 = default(Vector4);
			value2.z = 0.00010172526f;
			value2.x = 0.5f;
			value2.y = 0.5f;
			// As in the district branch, w is 1 only while a park highlight index above 0 is set.
			value2.w = ((m_highlightPark <= 0) ? 0f : 1f);
			m_areaMaterial.SetVector(ID_DistrictMapping, value2);
			Color32 color3 = new Color32(128, 128, 128, 128);
			Color32 color4 = new Color32(128, 128, 128, 128);
			AddDistrictColor1((byte)Mathf.Max(0, m_highlightPark), 255, ref color3);
			AddDistrictColor2((byte)Mathf.Max(0, m_highlightPark), DistrictPolicies.Policies.None, 255, inArea: true, ref color4);
			m_areaMaterial.SetColor(ID_Highlight1, color3);
			m_areaMaterial.SetColor(ID_Highlight2, color4);
			m_areaMaterial.DisableKeyword("POLICYTOOL_ON");
			Vector3 center2 = new Vector3(0f, 512f, 0f);
			Vector3 size2 = new Vector3(9830.4f, 1024f, 9830.4f);
			Bounds bounds2 = new Bounds(center2, size2 + Vector3.one);
			Singleton<DistrictManager>.instance.m_drawCallData.m_overlayCalls++;
			Singleton<RenderManager>.instance.OverlayEffect.DrawEffect(cameraInfo, m_areaMaterial, 0, bounds2);
		}
	}

	/// <summary>
	/// Labels and icons are drawn only while m_namesVisible is set, and the icon mesh is drawn even
	/// when the name mesh or its material is null.
	/// </summary>
	protected override void EndOverlayImpl(RenderManager.CameraInfo cameraInfo)
	{
		if (m_namesVisible)
		{
			if (m_nameMesh != null && m_nameMaterial != null)
			{
				// Each color slot of the name material receives one label type's color from the
				// properties (industry, park, district, shadow, campus), with info-view variants
				// while any info mode is active.
				if (Singleton<InfoManager>.instance.CurrentMode != InfoManager.InfoMode.None)
				{
					m_nameMaterial.SetColor(ID_ColorR, m_properties.m_industryNameColorInfo);
					m_nameMaterial.SetColor(ID_ColorG, m_properties.m_parkNameColorInfo);
					m_nameMaterial.SetColor(ID_ColorB, m_properties.m_districtNameColorInfo);
					m_nameMaterial.SetColor(ID_ColorA, m_properties.m_nameShadowColorInfo);
					m_nameMaterial.SetColor(ID_ColorRG, m_properties.m_campusNameColorInfo);
				}
				else
				{
					m_nameMaterial.SetColor(ID_ColorR, m_properties.m_industryNameColor);
					m_nameMaterial.SetColor(ID_ColorG, m_properties.m_parkNameColor);
					m_nameMaterial.SetColor(ID_ColorB, m_properties.m_districtNameColor);
					m_nameMaterial.SetColor(ID_ColorA, m_properties.m_nameShadowColor);
					m_nameMaterial.SetColor(ID_ColorRG, m_properties.m_campusNameColor);
				}
				// When SetPass fails, the mesh is neither drawn nor counted as an overlay call.
				if (m_nameMaterial.SetPass(0))
				{
					Singleton<DistrictManager>.instance.m_drawCallData.m_overlayCalls++;
					Graphics.DrawMeshNow(m_nameMesh, Matrix4x4.identity);
				}
			}
			if (m_iconMesh != null && m_iconMaterial != null && m_iconMaterial.SetPass(0))
			{
				Singleton<DistrictManager>.instance.m_drawCallData.m_overlayCalls++;
				Graphics.DrawMeshNow(m_iconMesh, Matrix4x4.identity);
			}
		}
	}

	/// <summary>
	/// Takes a snapshot of the dirty rectangle and the full-update flag and resets them under the
	/// lock, so edits arriving while the texture is rebuilt go into the next rectangle. The empty
	/// loop retries TryEnter until the lock is acquired.
	/// </summary>
	private void UpdateDistrictTexture()
	{
		int districtsModifiedX;
		int districtsModifiedZ;
		int districtsModifiedX2;
		int districtsModifiedZ2;
		bool fullDistrictsUpdate;
		while (!Monitor.TryEnter(m_modifyLock, SimulationManager.SYNCHRONIZE_TIMEOUT))
		{
		}
		try
		{
			districtsModifiedX = m_districtsModifiedX1;
			districtsModifiedZ = m_districtsModifiedZ1;
			districtsModifiedX2 = m_districtsModifiedX2;
			districtsModifiedZ2 = m_districtsModifiedZ2;
			fullDistrictsUpdate = m_fullDistrictsUpdate;
			// The reset rectangle is inverted (minimum 10000, maximum -10000), so the next
			// AreaModified call's Min and Max take the caller's bounds directly.
			m_districtsModifiedX1 = 10000;
			m_districtsModifiedZ1 = 10000;
			m_districtsModifiedX2 = -10000;
			m_districtsModifiedZ2 = -10000;
			m_fullDistrictsUpdate = false;
		}
		finally
		{
			Monitor.Exit(m_modifyLock);
		}
		// The texture work runs after the lock is released, reading m_districtGrid and the current
		// highlight policy.
		UpdateTexture(districtsModifiedX, districtsModifiedZ, districtsModifiedX2, districtsModifiedZ2, fullDistrictsUpdate, m_districtGrid, m_highlightPolicy, m_districtTexture1, m_districtTexture2);
	}

	/// <summary>
	/// Mirrors UpdateDistrictTexture for the park rectangle; parks pass no policy, so their second
	/// texture's alpha is always lowered.
	/// </summary>
	private void UpdateParkTexture()
	{
		int parksModifiedX;
		int parksModifiedZ;
		int parksModifiedX2;
		int parksModifiedZ2;
		bool fullParksUpdate;
		while (!Monitor.TryEnter(m_modifyLock, SimulationManager.SYNCHRONIZE_TIMEOUT))
		{
		}
		try
		{
			parksModifiedX = m_parksModifiedX1;
			parksModifiedZ = m_parksModifiedZ1;
			parksModifiedX2 = m_parksModifiedX2;
			parksModifiedZ2 = m_parksModifiedZ2;
			fullParksUpdate = m_fullParksUpdate;
			m_parksModifiedX1 = 10000;
			m_parksModifiedZ1 = 10000;
			m_parksModifiedX2 = -10000;
			m_parksModifiedZ2 = -10000;
			m_fullParksUpdate = false;
		}
		finally
		{
			Monitor.Exit(m_modifyLock);
		}
		UpdateTexture(parksModifiedX, parksModifiedZ, parksModifiedX2, parksModifiedZ2, fullParksUpdate, m_parkGrid, DistrictPolicies.Policies.None, m_parkTexture1, m_parkTexture2);
	}

	/// <summary>
	/// Encodes a 512-wide grid stored row by row (index z * 512 + x) into two textures: texture1
	/// carries district bits 0 to 3 and texture2 bits 4 to 6, plus a policy mark in alpha. Only
	/// cells 1 to 510 on each axis are written, so the outer border keeps its previous pixels.
	/// </summary>
	private void UpdateTexture(int minX, int minZ, int maxX, int maxZ, bool fullUpdate, Cell[] cells, DistrictPolicies.Policies highlightPolicy, Texture2D texture1, Texture2D texture2)
	{
		int[] areaGrid = Singleton<GameAreaManager>.instance.m_areaGrid;
		int tileSize = Mathf.RoundToInt(99.99999f);
		// tileSize is 100 and tileOffset is -6, so a cell maps to tile (x - 6) / 100 of the 5x5
		// game-area grid. For example, x = 256 gives tile 2, the middle one, and x = 506 gives 5,
		// which is outside the grid, so inArea stays false.
		int tileOffset = (5 * tileSize >> 1) - 256;
		// Rectangles larger than 65536 cells switch to rebuilding the whole interior through
		// m_colorBuffer and SetPixels32. For example, 0..300 on both axes gives 301 * 301 = 90601
		// cells and takes this path, while 0..200 gives 40401 and uses per-pixel SetPixel.
		if ((maxX - minX + 1) * (maxZ - minZ + 1) > 65536)
		{
			minX = 1;
			minZ = 1;
			maxX = 510;
			maxZ = 510;
			// texture1 depends only on the cells' districts and is rewritten only on a full
			// update. texture2 is rebuilt on every call because its alpha also depends on
			// highlightPolicy and the game-area grid.
			if (fullUpdate)
			{
				for (int i = minZ; i <= maxZ; i++)
				{
					for (int j = minX; j <= maxX; j++)
					{
						int cellIndex = i * 512 + j;
						Cell cell = cells[cellIndex];
						// Every pixel starts from neutral 128 in each channel, and the four
						// weighted district entries then push channels up or down.
						Color32 color1 = new Color32(128, 128, 128, 128);
						AddDistrictColor1(cell.m_district1, cell.m_alpha1, ref color1);
						AddDistrictColor1(cell.m_district2, cell.m_alpha2, ref color1);
						AddDistrictColor1(cell.m_district3, cell.m_alpha3, ref color1);
						AddDistrictColor1(cell.m_district4, cell.m_alpha4, ref color1);
						m_colorBuffer[cellIndex] = color1;
					}
				}
				// texture1 is filled from the buffer before the loop below overwrites the same
				// buffer with texture2's colors.
				texture1.SetPixels32(m_colorBuffer);
				texture1.Apply();
			}
			for (int k = minZ; k <= maxZ; k++)
			{
				for (int l = minX; l <= maxX; l++)
				{
					int cellIndex = k * 512 + l;
					Cell cell2 = cells[cellIndex];
					bool inArea = false;
					int tileX = (l + tileOffset) / tileSize;
					int tileZ = (k + tileOffset) / tileSize;
					if (tileX >= 0 && tileX < 5 && tileZ >= 0 && tileZ < 5)
					{
						inArea = areaGrid[tileZ * 5 + tileX] != 0;
					}
					Color32 color2 = new Color32(128, 128, 128, 128);
					AddDistrictColor2(cell2.m_district1, highlightPolicy, cell2.m_alpha1, inArea, ref color2);
					AddDistrictColor2(cell2.m_district2, highlightPolicy, cell2.m_alpha2, inArea, ref color2);
					AddDistrictColor2(cell2.m_district3, highlightPolicy, cell2.m_alpha3, inArea, ref color2);
					AddDistrictColor2(cell2.m_district4, highlightPolicy, cell2.m_alpha4, inArea, ref color2);
					m_colorBuffer[cellIndex] = color2;
				}
			}
			texture2.SetPixels32(m_colorBuffer);
			texture2.Apply();
		}
		else
		{
			// The rectangle is clamped to the interior 1..510, so out-of-range bounds never index
			// outside the grid.
			minX = Mathf.Max(1, minX);
			minZ = Mathf.Max(1, minZ);
			maxX = Mathf.Min(510, maxX);
			maxZ = Mathf.Min(510, maxZ);
			for (int m = minZ; m <= maxZ; m++)
			{
				for (int n = minX; n <= maxX; n++)
				{
					int cellIndex = m * 512 + n;
					Cell cell3 = cells[cellIndex];
					if (fullUpdate)
					{
						Color32 color = new Color32(128, 128, 128, 128);
						AddDistrictColor1(cell3.m_district1, cell3.m_alpha1, ref color);
						AddDistrictColor1(cell3.m_district2, cell3.m_alpha2, ref color);
						AddDistrictColor1(cell3.m_district3, cell3.m_alpha3, ref color);
						AddDistrictColor1(cell3.m_district4, cell3.m_alpha4, ref color);
						texture1.SetPixel(n, m, color);
					}
					bool inArea2 = false;
					int tileX = (n + tileOffset) / tileSize;
					int tileZ = (m + tileOffset) / tileSize;
					if (tileX >= 0 && tileX < 5 && tileZ >= 0 && tileZ < 5)
					{
						inArea2 = areaGrid[tileZ * 5 + tileX] != 0;
					}
					Color32 color2 = new Color32(128, 128, 128, 128);
					AddDistrictColor2(cell3.m_district1, highlightPolicy, cell3.m_alpha1, inArea2, ref color2);
					AddDistrictColor2(cell3.m_district2, highlightPolicy, cell3.m_alpha2, inArea2, ref color2);
					AddDistrictColor2(cell3.m_district3, highlightPolicy, cell3.m_alpha3, inArea2, ref color2);
					AddDistrictColor2(cell3.m_district4, highlightPolicy, cell3.m_alpha4, inArea2, ref color2);
					texture2.SetPixel(n, m, color2);
				}
			}
			// Apply uploads the pixels set above, and texture1 is uploaded only when it was
			// changed.
			if (fullUpdate)
			{
				texture1.Apply();
			}
			texture2.Apply();
		}
	}

	/// <summary>
	/// Bits 0 to 3 of the district number select r, g, b and a. A set bit raises its channel to at
	/// least alpha, and a clear bit lowers it to at most 255 - alpha. District 5 (binary 0101) at
	/// alpha 200 turns 128 grey into r 200, g 55, b 200, a 55. Alpha 0 leaves every channel
	/// unchanged, so empty entries have no effect.
	/// </summary>
	private void AddDistrictColor1(byte district, byte alpha, ref Color32 color1)
	{
		if ((district & 1) != 0)
		{
			color1.r = (byte)Mathf.Max(color1.r, alpha);
		}
		else
		{
			color1.r = (byte)Mathf.Min(color1.r, 255 - alpha);
		}
		if ((district & 2) != 0)
		{
			color1.g = (byte)Mathf.Max(color1.g, alpha);
		}
		else
		{
			color1.g = (byte)Mathf.Min(color1.g, 255 - alpha);
		}
		if ((district & 4) != 0)
		{
			color1.b = (byte)Mathf.Max(color1.b, alpha);
		}
		else
		{
			color1.b = (byte)Mathf.Min(color1.b, 255 - alpha);
		}
		if ((district & 8) != 0)
		{
			color1.a = (byte)Mathf.Max(color1.a, alpha);
		}
		else
		{
			color1.a = (byte)Mathf.Min(color1.a, 255 - alpha);
		}
	}

	/// <summary>
	/// Encodes bits 0x10, 0x20 and 0x40 in r, g and b the same way AddDistrictColor1 does; together
	/// the two methods cover bits 0 to 6, and bit 7 is not encoded.
	/// </summary>
	private void AddDistrictColor2(byte district, DistrictPolicies.Policies policy, byte alpha, bool inArea, ref Color32 color2)
	{
		if ((district & 0x10) != 0)
		{
			color2.r = (byte)Mathf.Max(color2.r, alpha);
		}
		else
		{
			color2.r = (byte)Mathf.Min(color2.r, 255 - alpha);
		}
		if ((district & 0x20) != 0)
		{
			color2.g = (byte)Mathf.Max(color2.g, alpha);
		}
		else
		{
			color2.g = (byte)Mathf.Min(color2.g, 255 - alpha);
		}
		if ((district & 0x40) != 0)
		{
			color2.b = (byte)Mathf.Max(color2.b, alpha);
		}
		else
		{
			color2.b = (byte)Mathf.Min(color2.b, 255 - alpha);
		}
		// With a policy, alpha is raised only when the entry's district has the policy set and
		// either its game-area tile is nonzero in the grid or the district is not 0. Without a
		// policy, alpha is always lowered.
		if (policy != DistrictPolicies.Policies.None)
		{
			if (m_districts.m_buffer[district].IsPolicySet(policy) && (inArea || district != 0))
			{
				color2.a = (byte)Mathf.Max(color2.a, alpha);
			}
			else
			{
				color2.a = (byte)Mathf.Min(color2.a, 255 - alpha);
			}
		}
		else
		{
			color2.a = (byte)Mathf.Min(color2.a, 255 - alpha);
		}
	}

	/// <summary>
	/// Shifting the policy value right by 5 gives its type. Because C# masks an int shift count to
	/// its low 5 bits, 1 &lt;&lt; policy sets bit policy &amp; 31; a value of 37 gives type 1 and
	/// bit 5. Types not listed leave every mask unchanged.
	/// </summary>
	public void LoadPolicy(DistrictPolicies.Policies policy)
	{
		switch ((DistrictPolicies.Types)((int)policy >> 5))
		{
		case DistrictPolicies.Types.Specialization:
			m_industryPoliciesLoaded = (m_industryPoliciesLoaded | (DistrictPolicies.Specialization)(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Services:
			m_servicePoliciesLoaded = (m_servicePoliciesLoaded | (DistrictPolicies.Services)(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Taxation:
			m_taxationPoliciesLoaded = (m_taxationPoliciesLoaded | (DistrictPolicies.Taxation)(1 << (int)policy));
			break;
		case DistrictPolicies.Types.CityPlanning:
			m_cityPlanningPoliciesLoaded = (m_cityPlanningPoliciesLoaded | (DistrictPolicies.CityPlanning)(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Special:
			m_specialPoliciesLoaded = (m_specialPoliciesLoaded | (DistrictPolicies.Special)(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Event:
			m_eventPoliciesLoaded = (m_eventPoliciesLoaded | (DistrictPolicies.Event)(1 << (int)policy));
			break;
		case DistrictPolicies.Types.Park:
			m_parkPoliciesLoaded = (m_parkPoliciesLoaded | (DistrictPolicies.Park)(1 << (int)policy));
			break;
		}
	}

	/// <summary>
	/// Clears the same bit LoadPolicy sets and leaves all other bits and masks unchanged.
	/// </summary>
	public void UnloadPolicy(DistrictPolicies.Policies policy)
	{
		switch ((DistrictPolicies.Types)((int)policy >> 5))
		{
		case DistrictPolicies.Types.Specialization:
			m_industryPoliciesLoaded = (m_industryPoliciesLoaded & (DistrictPolicies.Specialization)(~(1 << (int)policy)));
			break;
		case DistrictPolicies.Types.Services:
			m_servicePoliciesLoaded = (m_servicePoliciesLoaded & (DistrictPolicies.Services)(~(1 << (int)policy)));
			break;
		case DistrictPolicies.Types.Taxation:
			m_taxationPoliciesLoaded = (m_taxationPoliciesLoaded & (DistrictPolicies.Taxation)(~(1 << (int)policy)));
			break;
		case DistrictPolicies.Types.CityPlanning:
			m_cityPlanningPoliciesLoaded = (m_cityPlanningPoliciesLoaded & (DistrictPolicies.CityPlanning)(~(1 << (int)policy)));
			break;
		case DistrictPolicies.Types.Special:
			m_specialPoliciesLoaded = (m_specialPoliciesLoaded & (DistrictPolicies.Special)(~(1 << (int)policy)));
			break;
		case DistrictPolicies.Types.Event:
			m_eventPoliciesLoaded = (m_eventPoliciesLoaded & (DistrictPolicies.Event)(~(1 << (int)policy)));
			break;
		case DistrictPolicies.Types.Park:
			m_parkPoliciesLoaded = (m_parkPoliciesLoaded & (DistrictPolicies.Park)(~(1 << (int)policy)));
			break;
		}
	}

	/// <summary>
	/// Rebuilds m_activeCampusAreas from parks that are in use, are campuses and have a main gate,
	/// and runs each one's year-end step. The report panel and the visible campus panel are then
	/// updated through the dispatcher rather than on the calling thread.
	/// </summary>
	public void OnAcademicYearEnded()
	{
		m_activeCampusAreas.Clear();
		for (byte park = 0; park < m_parks.m_buffer.Length; park++)
		{
			if (m_parks.m_buffer[park].m_flags != DistrictPark.Flags.None && m_parks.m_buffer[park].IsCampus && m_parks.m_buffer[park].m_mainGate != 0)
			{
				m_parks.m_buffer[park].OnAcademicYearEnded(park);
				m_activeCampusAreas.Add(park);
			}
		}
		ThreadHelper.dispatcher.Dispatch(delegate
		{
			AcademicYearReportPanel academicYearReportPanel = UIView.library.Get<AcademicYearReportPanel>("AcademicYearReportPanel");
			academicYearReportPanel.PopupPanel(m_activeCampusAreas, 0, wasTriggeredByButton: false);
			CampusWorldInfoPanel campusWorldInfoPanel = UIView.library.Get<CampusWorldInfoPanel>("CampusWorldInfoPanel");
			if (campusWorldInfoPanel.component.isVisible)
			{
				campusWorldInfoPanel.OnAcademicYearEnded();
			}
		});
	}

	/// <summary>
	/// Allows a new district only while fewer than 127 exist; 127 is also the largest number that
	/// bits 0 to 6 of the texture encoding can hold.
	/// </summary>
	public bool CheckLimits()
	{
		if (m_districtCount >= 127)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same 127 cap as CheckLimits, applied to the park count.
	/// </summary>
	public bool CheckParkLimits()
	{
		if (m_parkCount >= 127)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The body runs only when the iterator is advanced, and it yields a single result. Index 0 or
	/// an unused slot yields false. A non-empty name that differs from the generated one becomes a
	/// custom name, while an empty or generated name clears any custom name. Any valid district
	/// yields true, even when nothing changed.
	/// </summary>
	public IEnumerator<bool> SetDistrictName(int district, string name)
	{
		bool result = false;
		District.Flags flags = m_districts.m_buffer[district].m_flags;
		if (district != 0 && flags != District.Flags.None)
		{
			if (!string.IsNullOrEmpty(name) && name != GenerateName(district))
			{
				m_districts.m_buffer[district].m_flags = (flags | District.Flags.CustomName);
				InstanceID id = default(InstanceID);
				id.District = (byte)district;
				Singleton<InstanceManager>.instance.SetName(id, name);
				// Only setting a custom name disables this guide hint; clearing one does not.
				Singleton<GuideManager>.instance.m_renameNotUsed.Disable();
				NamesModified();
			}
			else if ((flags & District.Flags.CustomName) != 0)
			{
				m_districts.m_buffer[district].m_flags = (flags & ~District.Flags.CustomName);
				InstanceID id2 = default(InstanceID);
				id2.District = (byte)district;
				Singleton<InstanceManager>.instance.SetName(id2, null);
				NamesModified();
			}
			result = true;
		}
		yield return result;
	}

	/// <summary>
	/// Follows SetDistrictName step for step, using the park buffer, GenerateParkName and
	/// ParkNamesModified.
	/// </summary>
	public IEnumerator<bool> SetParkName(int park, string name)
	{
		bool result = false;
		DistrictPark.Flags flags = m_parks.m_buffer[park].m_flags;
		if (park != 0 && flags != DistrictPark.Flags.None)
		{
			if (!string.IsNullOrEmpty(name) && name != GenerateParkName(park))
			{
				m_parks.m_buffer[park].m_flags = (flags | DistrictPark.Flags.CustomName);
				InstanceID id = default(InstanceID);
				id.Park = (byte)park;
				Singleton<InstanceManager>.instance.SetName(id, name);
				Singleton<GuideManager>.instance.m_renameNotUsed.Disable();
				ParkNamesModified();
			}
			else if ((flags & DistrictPark.Flags.CustomName) != 0)
			{
				m_parks.m_buffer[park].m_flags = (flags & ~DistrictPark.Flags.CustomName);
				InstanceID id2 = default(InstanceID);
				id2.Park = (byte)park;
				Singleton<InstanceManager>.instance.SetName(id2, null);
				ParkNamesModified();
			}
			result = true;
		}
		yield return result;
	}

	/// <summary>
	/// Merges the given bounds into the pending district rectangle as a union: a pending 10..20
	/// merged with 15..30 becomes 10..30. The full-update flag stays set until
	/// UpdateDistrictTexture consumes it.
	/// </summary>
	public void AreaModified(int minX, int minZ, int maxX, int maxZ, bool fullUpdate)
	{
		while (!Monitor.TryEnter(m_modifyLock, SimulationManager.SYNCHRONIZE_TIMEOUT))
		{
		}
		try
		{
			m_districtsModifiedX1 = Mathf.Min(m_districtsModifiedX1, minX);
			m_districtsModifiedZ1 = Mathf.Min(m_districtsModifiedZ1, minZ);
			m_districtsModifiedX2 = Mathf.Max(m_districtsModifiedX2, maxX);
			m_districtsModifiedZ2 = Mathf.Max(m_districtsModifiedZ2, maxZ);
			m_fullDistrictsUpdate = (m_fullDistrictsUpdate || fullUpdate);
		}
		finally
		{
			Monitor.Exit(m_modifyLock);
		}
	}

	/// <summary>
	/// Same union as AreaModified, for the park rectangle that UpdateParkTexture consumes.
	/// </summary>
	public void ParksAreaModified(int minX, int minZ, int maxX, int maxZ, bool fullUpdate)
	{
		while (!Monitor.TryEnter(m_modifyLock, SimulationManager.SYNCHRONIZE_TIMEOUT))
		{
		}
		try
		{
			m_parksModifiedX1 = Mathf.Min(m_parksModifiedX1, minX);
			m_parksModifiedZ1 = Mathf.Min(m_parksModifiedZ1, minZ);
			m_parksModifiedX2 = Mathf.Max(m_parksModifiedX2, maxX);
			m_parksModifiedZ2 = Mathf.Max(m_parksModifiedZ2, maxZ);
			m_fullParksUpdate = (m_fullParksUpdate || fullUpdate);
		}
		finally
		{
			Monitor.Exit(m_modifyLock);
		}
	}
}
