/*
 * Holds the city's district and park areas and draws them. Each kind has a 128-slot record array
 * and a 512×512 grid of Cells, where every cell lists four area indices with an alpha weight each.
 * Awake allocates the arrays, grids, buffers and textures, and marks the whole grid dirty.
 * InitializeProperties builds the label and icon materials and subscribes to font-rebuild and
 * locale events; DestroyProperties undoes both. Each EndRenderingImpl pass refreshes the district
 * and park textures when their dirty rectangles are non-empty and an overlay is shown, and
 * rebuilds the label meshes through UpdateNames when names are shown and flagged modified.
 */
using System;
using System.Collections.Generic;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.PlatformServices;
using ColossalFramework.Plugins;
using ColossalFramework.UI;
using ICities;
using UnityEngine;

public partial class DistrictManager : SimulationManagerBase<DistrictManager, DistrictProperties>, ISimulationManager, IRenderableManager
{
	/// <summary>
	/// World size of one grid cell. 512 cells × 19.2 gives 9830.4, the horizontal extent later
	/// given to the label mesh bounds.
	/// </summary>
	public const float DISTRICTGRID_CELL_SIZE = 19.2f;

	/// <summary>
	/// Cells per side of both grids. 512 × 512 = 262144, the length of m_districtGrid, m_parkGrid
	/// and m_colorBuffer, and 511 is the top index used for full-grid dirty rectangles.
	/// </summary>
	public const int DISTRICTGRID_RESOLUTION = 512;

	/// <summary>
	/// Slot count for both m_districts and m_parks. The label loops in this file run from 1 to 127,
	/// so slot 0 never gets a name or a label.
	/// </summary>
	public const int MAX_DISTRICT_COUNT = 128;

	public const float CELL_AREA_TO_SQUARE = 5.76f;

	public int m_districtCount;

	public int m_parkCount;

	/// <summary>
	/// A slot counts as in use when its m_flags is not None; RequestCharacterInfo and UpdateNames
	/// test exactly that before touching a slot's name.
	/// </summary>
	[NonSerialized]
	public Array8<District> m_districts;

	[NonSerialized]
	public Array8<DistrictPark> m_parks;

	/// <summary>
	/// 262144 cells. Awake starts every cell as index 0 at full weight 255, with indices 1, 2 and 3
	/// at weight 0, so the whole map first belongs to slot 0.
	/// </summary>
	[NonSerialized]
	public DistrictManager.Cell[] m_districtGrid;

	/// <summary>
	/// Same layout and same starting state as m_districtGrid, but holding park slot indices.
	/// </summary>
	[NonSerialized]
	public DistrictManager.Cell[] m_parkGrid;

	[NonSerialized]
	public uint m_nextPolicyMessageFrame1;

	[NonSerialized]
	public uint m_nextPolicyMessageFrame2;

	[NonSerialized]
	public Dictionary<uint, int> m_parkBuildingCount;

	/// <summary>
	/// Allocated with 14 entries in Awake.
	/// </summary>
	[NonSerialized]
	public int[] m_parkBuildingTypeCount;

	[NonSerialized]
	public GenericGuide m_districtsNotUsed;

	[NonSerialized]
	public GenericGuide m_policiesNotUsed;

	[NonSerialized]
	public GenericGuide m_parkAreasNotUsed;

	[NonSerialized]
	public GenericGuide m_parkAreaCreated;

	[NonSerialized]
	public GenericGuide m_industryAreasNotUsed;

	[NonSerialized]
	public GenericGuide m_industryAreaCreated;

	[NonSerialized]
	public GenericGuide m_campusAreasNotUsed;

	[NonSerialized]
	public GenericGuide m_campusAreaCreated;

	[NonSerialized]
	public GenericGuide m_academicWorksTabOpened;

	[NonSerialized]
	public BuildingInstanceGuide m_academicYearMidterm;

	[NonSerialized]
	public BuildingTypeGuide m_museumUnlocked;

	[NonSerialized]
	public BuildingInstanceGuide m_academicYearReportClosed;

	[NonSerialized]
	public GenericGuide m_varsityTabSelected;

	[NonSerialized]
	public GenericGuide m_vsTrophyEarned;

	public DistrictStyle[] m_Styles;

	/// <summary>
	/// The setter only stores the flag and forces no redraw; EndRenderingImpl reads it on every
	/// pass to decide whether dirty textures are rebuilt.
	/// </summary>
	public bool DistrictsVisible
	{
		get
		{
			return this.m_districtsVisible;
		}
		set
		{
			if (this.m_districtsVisible != value)
			{
				this.m_districtsVisible = value;
			}
		}
	}

	/// <summary>
	/// Like DistrictsVisible, this is read by EndRenderingImpl; either overlay flag being on lets
	/// both the district and the park texture updates run.
	/// </summary>
	public bool ParksVisible
	{
		get
		{
			return this.m_parksVisible;
		}
		set
		{
			if (this.m_parksVisible != value)
			{
				this.m_parksVisible = value;
			}
		}
	}

	/// <summary>
	/// True from Awake on. Together with m_namesModified it gates the call to UpdateNames in
	/// EndRenderingImpl.
	/// </summary>
	public bool NamesVisible
	{
		get
		{
			return this.m_namesVisible;
		}
		set
		{
			if (this.m_namesVisible != value)
			{
				this.m_namesVisible = value;
			}
		}
	}

	public bool DistrictsInfoVisible
	{
		get
		{
			return this.m_districtsInfoVisible;
		}
		set
		{
			if (this.m_districtsInfoVisible != value)
			{
				this.m_districtsInfoVisible = value;
			}
		}
	}

	public bool ParksInfoVisible
	{
		get
		{
			return this.m_parksInfoVisible;
		}
		set
		{
			if (this.m_parksInfoVisible != value)
			{
				this.m_parksInfoVisible = value;
			}
		}
	}

	/// <summary>
	/// Starts at -1 in Awake, which matches no slot index from 0 to 127. The setter only stores the
	/// value.
	/// </summary>
	public int HighlightDistrict
	{
		get
		{
			return this.m_highlightDistrict;
		}
		set
		{
			if (this.m_highlightDistrict != value)
			{
				this.m_highlightDistrict = value;
			}
		}
	}

	public int HighlightPark
	{
		get
		{
			return this.m_highlightPark;
		}
		set
		{
			if (this.m_highlightPark != value)
			{
				this.m_highlightPark = value;
			}
		}
	}

	/// <summary>
	/// Unlike the other setters, a change here calls AreaModified over the full 0..511 range in
	/// both axes, so the next texture update covers every cell.
	/// </summary>
	public DistrictPolicies.Policies HighlightPolicy
	{
		get
		{
			return this.m_highlightPolicy;
		}
		set
		{
			if (this.m_highlightPolicy != value)
			{
				this.m_highlightPolicy = value;
				this.AreaModified(0, 0, 511, 511, false);
			}
		}
	}

	/// <summary>
	/// Registered in Awake as a UIFontManager callback. It returns early if properties are not set
	/// yet, if the name font is not a UIDynamicFont, or if the font is not dirty. Otherwise it
	/// queues every in-use district and park name for glyph generation at size 2.
	/// </summary>
	private void RequestCharacterInfo()
	{
		if (m_properties == null)
		{
			return;
		}
		UIDynamicFont uidynamicFont = this.m_properties.m_areaNameFont as UIDynamicFont;
		if (uidynamicFont == null)
		{
			return;
		}
		if (!UIFontManager.IsDirty(uidynamicFont))
		{
			return;
		}
		for (int i = 1; i < MAX_DISTRICT_COUNT; i++)
		{
			if (this.m_districts.m_buffer[i].m_flags != District.Flags.None)
			{
				uidynamicFont.AddCharacterRequest(this.GetDistrictName(i), 2, FontStyle.Normal);
			}
		}
		for (int j = 1; j < MAX_DISTRICT_COUNT; j++)
		{
			if (this.m_parks.m_buffer[j].m_flags != DistrictPark.Flags.None)
			{
				uidynamicFont.AddCharacterRequest(this.GetParkName(j), 2, FontStyle.Normal);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Delegate.Combine appends this handler and keeps any already registered.
		UIFontManager.callbackRequestCharacterInfo = (UIFontManager.CallbackRequestCharacterInfo)Delegate.Combine(UIFontManager.callbackRequestCharacterInfo, new UIFontManager.CallbackRequestCharacterInfo(this.RequestCharacterInfo));
		this.m_districts = new Array8<District>(128u);
		this.m_parks = new Array8<DistrictPark>(128u);
		// One Cell per grid cell: 512 × 512 = 262144.
		this.m_districtGrid = new DistrictManager.Cell[262144];
		this.m_parkGrid = new DistrictManager.Cell[262144];
		// Every cell starts fully owned by index 0 (alpha 255). The other three entries hold
		// distinct indices 1 to 3 with zero weight.
		for (int i = 0; i < this.m_districtGrid.Length; i++)
		{
			this.m_districtGrid[i].m_district1 = 0;
			this.m_districtGrid[i].m_district2 = 1;
			this.m_districtGrid[i].m_district3 = 2;
			this.m_districtGrid[i].m_district4 = 3;
			this.m_districtGrid[i].m_alpha1 = byte.MaxValue;
			this.m_districtGrid[i].m_alpha2 = 0;
			this.m_districtGrid[i].m_alpha3 = 0;
			this.m_districtGrid[i].m_alpha4 = 0;
		}
		for (int j = 0; j < this.m_parkGrid.Length; j++)
		{
			this.m_parkGrid[j].m_district1 = 0;
			this.m_parkGrid[j].m_district2 = 1;
			this.m_parkGrid[j].m_district3 = 2;
			this.m_parkGrid[j].m_district4 = 3;
			this.m_parkGrid[j].m_alpha1 = byte.MaxValue;
			this.m_parkGrid[j].m_alpha2 = 0;
			this.m_parkGrid[j].m_alpha3 = 0;
			this.m_parkGrid[j].m_alpha4 = 0;
		}
		this.m_modifyLock = new object();
		this.m_namesVisible = true;
		this.m_districtsVisible = false;
		this.m_parksVisible = false;
		this.m_districtsInfoVisible = false;
		this.m_parksInfoVisible = false;
		// -1 in both highlights means no slot is highlighted, since valid slots are 0 to 127.
		this.m_highlightDistrict = -1;
		this.m_highlightPark = -1;
		this.m_highlightPolicy = DistrictPolicies.Policies.None;
		// One Color32 per grid cell, the same 262144 count as the grids and the 512×512 textures.
		this.m_colorBuffer = new Color32[262144];
		this.m_distanceBuffer = new ushort[65536];
		this.m_indexBuffer = new ushort[65536];
		// One scratch entry per slot, sized by MAX_DISTRICT_COUNT.
		this.m_tempData = new DistrictManager.TempDistrictData[MAX_DISTRICT_COUNT];
		this.m_parkBuildingCount = new Dictionary<uint, int>();
		this.m_parkBuildingTypeCount = new int[14];
		// Two 512×512 ARGB32 textures per kind, without mipmaps and with the linear flag set.
		// Clamp keeps sampling at the map edge from wrapping to the opposite side.
		this.m_districtTexture1 = new Texture2D(512, 512, TextureFormat.ARGB32, false, true);
		this.m_districtTexture2 = new Texture2D(512, 512, TextureFormat.ARGB32, false, true);
		this.m_districtTexture1.wrapMode = TextureWrapMode.Clamp;
		this.m_districtTexture2.wrapMode = TextureWrapMode.Clamp;
		this.m_parkTexture1 = new Texture2D(512, 512, TextureFormat.ARGB32, false, true);
		this.m_parkTexture2 = new Texture2D(512, 512, TextureFormat.ARGB32, false, true);
		this.m_parkTexture1.wrapMode = TextureWrapMode.Clamp;
		this.m_parkTexture2.wrapMode = TextureWrapMode.Clamp;
		// Shader property IDs are looked up once here so later material updates skip the string
		// lookup.
		this.ID_DistrictsA1 = Shader.PropertyToID("_DistrictsA1");
		this.ID_DistrictsA2 = Shader.PropertyToID("_DistrictsA2");
		this.ID_DistrictsB1 = Shader.PropertyToID("_DistrictsB1");
		this.ID_DistrictsB2 = Shader.PropertyToID("_DistrictsB2");
		this.ID_DistrictMapping = Shader.PropertyToID("_DistrictMapping");
		this.ID_Highlight1 = Shader.PropertyToID("_Highlight1");
		this.ID_Highlight2 = Shader.PropertyToID("_Highlight2");
		this.ID_EdgeColorA = Shader.PropertyToID("_EdgeColorA");
		this.ID_AreaColorA = Shader.PropertyToID("_AreaColorA");
		this.ID_EdgeColorB = Shader.PropertyToID("_EdgeColorB");
		this.ID_AreaColorB = Shader.PropertyToID("_AreaColorB");
		this.ID_ColorR = Shader.PropertyToID("_ColorR");
		this.ID_ColorG = Shader.PropertyToID("_ColorG");
		this.ID_ColorB = Shader.PropertyToID("_ColorB");
		this.ID_ColorA = Shader.PropertyToID("_ColorA");
		this.ID_ColorRG = Shader.PropertyToID("_ColorRG");
		// A full-grid dirty rectangle, inclusive from 0 to 511. It makes the first
		// EndRenderingImpl pass with an overlay visible rebuild every cell of both textures.
		this.m_districtsModifiedX1 = 0;
		this.m_districtsModifiedZ1 = 0;
		this.m_districtsModifiedX2 = 511;
		this.m_districtsModifiedZ2 = 511;
		this.m_fullDistrictsUpdate = true;
		this.m_parksModifiedX1 = 0;
		this.m_parksModifiedZ1 = 0;
		this.m_parksModifiedX2 = 511;
		this.m_parksModifiedZ2 = 511;
		this.m_fullParksUpdate = true;
		byte b;
		// Each call creates one district and one park before any map data exists. The returned
		// index is discarded.
		this.CreateDistrict(out b);
		this.CreatePark(out b, DistrictPark.ParkType.None, DistrictPark.ParkLevel.None);
	}

	/// <summary>
	/// Frees the textures, meshes and materials Awake and UpdateNames made. The null checks skip
	/// materials that DestroyProperties has already freed and set to null.
	/// </summary>
	private void OnDestroy()
	{
		if (this.m_districtTexture1 != null)
		{
			UnityEngine.Object.Destroy(this.m_districtTexture1);
			this.m_districtTexture1 = null;
		}
		if (this.m_districtTexture2 != null)
		{
			UnityEngine.Object.Destroy(this.m_districtTexture2);
			this.m_districtTexture2 = null;
		}
		if (this.m_parkTexture1 != null)
		{
			UnityEngine.Object.Destroy(this.m_parkTexture1);
			this.m_parkTexture1 = null;
		}
		if (this.m_parkTexture2 != null)
		{
			UnityEngine.Object.Destroy(this.m_parkTexture2);
			this.m_parkTexture2 = null;
		}
		if (this.m_nameMesh != null)
		{
			UnityEngine.Object.Destroy(this.m_nameMesh);
			this.m_nameMesh = null;
		}
		if (this.m_iconMesh != null)
		{
			UnityEngine.Object.Destroy(this.m_iconMesh);
			this.m_iconMesh = null;
		}
		if (this.m_nameMaterial != null)
		{
			UnityEngine.Object.Destroy(this.m_nameMaterial);
			this.m_nameMaterial = null;
		}
		if (this.m_iconMaterial != null)
		{
			UnityEngine.Object.Destroy(this.m_iconMaterial);
			this.m_iconMaterial = null;
		}
		if (this.m_areaMaterial != null)
		{
			UnityEngine.Object.Destroy(this.m_areaMaterial);
			this.m_areaMaterial = null;
		}
	}

	/// <summary>
	/// Name and icon materials take the shaders from properties and copy the font and atlas
	/// material settings onto them, so the font and icon atlas must be set on the properties before
	/// this runs.
	/// </summary>
	public override void InitializeProperties(DistrictProperties properties)
	{
		base.InitializeProperties(properties);
		this.m_nameMaterial = new Material(properties.m_areaNameShader);
		this.m_nameMaterial.CopyPropertiesFromMaterial(properties.m_areaNameFont.material);
		this.m_iconMaterial = new Material(properties.m_areaIconShader);
		this.m_iconMaterial.CopyPropertiesFromMaterial(properties.m_areaIconAtlas.material);
		this.m_areaMaterial = new Material(properties.m_areaMaterial);
		if (this.m_properties.m_parkLevelupEffect != null)
		{
			this.m_properties.m_parkLevelupEffect.InitializeEffect();
		}
		if (this.m_properties.m_industryLevelupEffect != null)
		{
			this.m_properties.m_industryLevelupEffect.InitializeEffect();
		}
		if (this.m_properties.m_campusLevelupEffect != null)
		{
			this.m_properties.m_campusLevelupEffect.InitializeEffect();
		}
		// Each subscription is matched by an unsubscribe in DestroyProperties, but only when that
		// call receives the same properties object.
		Font.textureRebuilt += this.UpdateNamesCallback;
		LocaleManager.eventLocaleChanged += this.OnLocaleChanged;
	}

	/// <summary>
	/// Teardown runs only when the given object is the one in use; for any other object only the
	/// base method is called.
	/// </summary>
	public override void DestroyProperties(DistrictProperties properties)
	{
		if (this.m_properties == properties)
		{
			Font.textureRebuilt -= this.UpdateNamesCallback;
			LocaleManager.eventLocaleChanged -= this.OnLocaleChanged;
			if (this.m_properties.m_parkLevelupEffect != null)
			{
				this.m_properties.m_parkLevelupEffect.ReleaseEffect();
			}
			if (this.m_properties.m_industryLevelupEffect != null)
			{
				this.m_properties.m_industryLevelupEffect.ReleaseEffect();
			}
			if (this.m_properties.m_campusLevelupEffect != null)
			{
				this.m_properties.m_campusLevelupEffect.ReleaseEffect();
			}
			if (this.m_nameMaterial != null)
			{
				UnityEngine.Object.Destroy(this.m_nameMaterial);
				this.m_nameMaterial = null;
			}
			if (this.m_iconMaterial != null)
			{
				UnityEngine.Object.Destroy(this.m_iconMaterial);
				this.m_iconMaterial = null;
			}
			if (this.m_areaMaterial != null)
			{
				UnityEngine.Object.Destroy(this.m_areaMaterial);
				this.m_areaMaterial = null;
			}
		}
		base.DestroyProperties(properties);
	}

	/// <summary>
	/// Font.textureRebuilt fires for every font, so names are rebuilt only when the rebuilt font is
	/// the area name font's base font, because glyph UVs in the name mesh would be stale.
	/// </summary>
	private void UpdateNamesCallback(Font font)
	{
		if (this.m_properties != null && this.m_properties.m_areaNameFont.baseFont == font)
		{
			this.UpdateNames();
		}
	}

	private void OnLocaleChanged()
	{
		if (this.m_properties != null)
		{
			this.UpdateNames();
		}
	}

	/// <summary>
	/// Rebuilds m_nameMesh and m_iconMesh from scratch for every in-use district and park. Each
	/// label is built around the origin, and every one of its vertices gets the label's world
	/// location as its normal. The font is invalidated and m_namesModified is cleared first, so a
	/// change flagged during the rebuild triggers another pass.
	/// </summary>
	private void UpdateNames()
	{
		UIFontManager.Invalidate(this.m_properties.m_areaNameFont);
		this.m_namesModified = false;
		// nameData collects glyphs and background quads for m_nameMesh. iconData gets the
		// markup sprites through spriteBuffer and becomes m_iconMesh. Both are pooled and returned
		// in the finally block, even if a render throws.
		UIRenderData nameData = UIRenderData.Obtain();
		UIRenderData iconData = UIRenderData.Obtain();
		try
		{
			nameData.Clear();
			iconData.Clear();
			PoolList<Vector3> vertices = iconData.vertices;
			PoolList<Vector3> normals = iconData.normals;
			PoolList<Color32> colors = iconData.colors;
			PoolList<Vector2> uvs = iconData.uvs;
			PoolList<int> triangles = iconData.triangles;
			PoolList<Vector3> vertices2 = nameData.vertices;
			PoolList<Vector3> normals2 = nameData.normals;
			PoolList<Color32> colors2 = nameData.colors;
			PoolList<Vector2> uvs2 = nameData.uvs;
			PoolList<int> triangles2 = nameData.triangles;
			// Policies are visited in this fixed order, so icons sit in the same order on every
			// label.
			PositionData<DistrictPolicies.Policies>[] orderedEnumData = Utils.GetOrderedEnumData<DistrictPolicies.Policies>();
			for (int i = 1; i < MAX_DISTRICT_COUNT; i++)
			{
				if (this.m_districts.m_buffer[i].m_flags != District.Flags.None)
				{
					// The label text is the name, a line break, then one sprite tag per set
					// policy, such as "Name\n<sprite IconPolicyX> ".
					string text = this.GetDistrictName(i);
					text += "\n";
					for (int j = 0; j < orderedEnumData.Length; j++)
					{
						if (this.IsDistrictPolicySet(orderedEnumData[j].enumValue, (byte)i))
						{
							string str = "Icon" + "Policy" + orderedEnumData[j].enumName;
							text = text + "<sprite " + str + "> ";
						}
					}
					if (text != null)
					{
						// Counts before rendering mark where this label's normals begin in each
						// mesh, so the loops after rendering touch only this label's vertices.
						int nameNormalStart = normals2.Count;
						int iconNormalStart = normals.Count;
						using (UIFontRenderer uifontRenderer = this.m_properties.m_areaNameFont.ObtainRenderer())
						{
							UIDynamicFont.DynamicFontRenderer dynamicFontRenderer = uifontRenderer as UIDynamicFont.DynamicFontRenderer;
							if (dynamicFontRenderer != null)
							{
								// Setting spriteBuffer to iconData routes the sprite markup into
								// the icon mesh, while the glyphs go to nameData.
								dynamicFontRenderer.spriteAtlas = this.m_properties.m_areaIconAtlas;
								dynamicFontRenderer.spriteBuffer = iconData;
							}
							float wrapWidth = 450f;
							// Districts draw in (0,0,255). Parks below use red for industry, green
							// for parks, both for campus, and blue 0.
							uifontRenderer.defaultColor = new Color32(0, 0, byte.MaxValue, byte.MaxValue);
							uifontRenderer.textScale = 2f;
							uifontRenderer.pixelRatio = 1f;
							uifontRenderer.processMarkup = true;
							uifontRenderer.multiLine = true;
							uifontRenderer.wordWrap = true;
							uifontRenderer.textAlign = UIHorizontalAlignment.Center;
							uifontRenderer.maxSize = new Vector2(wrapWidth, 900f);
							uifontRenderer.shadow = false;
							uifontRenderer.shadowColor = new Color32(byte.MaxValue, 0, 0, byte.MaxValue);
							uifontRenderer.shadowOffset = Vector2.one;
							Vector2 size = uifontRenderer.MeasureString(text);
							// Text measuring 300 keeps halfWidth at 300 and wrap width 450. Text
							// measuring 600 exceeds 450, so halfWidth = 450 + 150 × 0.5 = 525,
							// wrap width grows to 600 and the text is measured again at that
							// width.
							float halfWidth = size.x;
							if (size.x > wrapWidth)
							{
								halfWidth = wrapWidth + (size.x - wrapWidth) * 0.5f;
								wrapWidth = size.x;
								uifontRenderer.maxSize = new Vector2(wrapWidth, 900f);
								size = uifontRenderer.MeasureString(text);
							}
							// Kept on the slot so RenderHighlight can size its highlight without
							// re-measuring.
							this.m_districts.m_buffer[i].m_nameSize = size;
							// This is a background quad spanning ±halfWidth by ±height, with UVs
							// from -1 to 1. It is added before the glyphs, so it sits first in the
							// name mesh for each label.
							vertices2.Add(new Vector3(-halfWidth, -size.y, 1f));
							vertices2.Add(new Vector3(-halfWidth, size.y, 1f));
							vertices2.Add(new Vector3(halfWidth, size.y, 1f));
							vertices2.Add(new Vector3(halfWidth, -size.y, 1f));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							uvs2.Add(new Vector2(-1f, -1f));
							uvs2.Add(new Vector2(-1f, 1f));
							uvs2.Add(new Vector2(1f, 1f));
							uvs2.Add(new Vector2(1f, -1f));
							// Two triangles over the four quad corners: (0,1,3) and (3,1,2),
							// counted from the quad's first vertex.
							triangles2.Add(vertices2.Count - 4);
							triangles2.Add(vertices2.Count - 3);
							triangles2.Add(vertices2.Count - 1);
							triangles2.Add(vertices2.Count - 1);
							triangles2.Add(vertices2.Count - 3);
							triangles2.Add(vertices2.Count - 2);
							// Shifting left by half the wrap width and up by half the height
							// centres the rendered text on the origin, over the background quad.
							uifontRenderer.vectorOffset = new Vector3(wrapWidth * -0.5f, size.y * 0.5f, 0f);
							uifontRenderer.Render(text, nameData);
						}
						// The renderer may or may not write normals. Existing entries from this
						// label's start are overwritten with the label location, and any missing
						// ones are appended until normals match vertices in both meshes.
						int vertexCount = vertices2.Count;
						int normalCount = normals2.Count;
						Vector3 location = this.m_districts.m_buffer[i].m_nameLocation;
						for (int k = nameNormalStart; k < normalCount; k++)
						{
							normals2[k] = location;
						}
						for (int l = normalCount; l < vertexCount; l++)
						{
							normals2.Add(location);
						}
						vertexCount = vertices.Count;
						normalCount = normals.Count;
						for (int m = iconNormalStart; m < normalCount; m++)
						{
							normals[m] = location;
						}
						for (int n = normalCount; n < vertexCount; n++)
						{
							normals.Add(location);
						}
					}
				}
			}
			// Same build as for districts. Park labels get optional level stars, a smaller text
			// scale and a colour chosen by park type.
			for (int park = 1; park < MAX_DISTRICT_COUNT; park++)
			{
				if (this.m_parks.m_buffer[park].m_flags != DistrictPark.Flags.None)
				{
					string text = string.Empty;
					// Stars appear only when the park has a main gate: one sprite per level, so
					// level 3 gives three stars followed by a line break above the name.
					if (this.m_parks.m_buffer[park].m_mainGate != 0)
					{
						for (int level = 1; level <= (int)this.m_parks.m_buffer[park].m_parkLevel; level++)
						{
							text += "<sprite ParkLevelStar>";
						}
						text += "\n";
					}
					text += this.GetParkName(park);
					text += "\n";
					for (int j = 0; j < orderedEnumData.Length; j++)
					{
						if (this.IsParkPolicySet(orderedEnumData[j].enumValue, (byte)park))
						{
							string str = "Icon" + "Policy" + orderedEnumData[j].enumName;
							text = text + "<sprite " + str + "> ";
						}
					}
					if (text != null)
					{
						int nameNormalStart = normals2.Count;
						int iconNormalStart = normals.Count;
						using (UIFontRenderer uifontRenderer = this.m_properties.m_areaNameFont.ObtainRenderer())
						{
							UIDynamicFont.DynamicFontRenderer dynamicFontRenderer = uifontRenderer as UIDynamicFont.DynamicFontRenderer;
							if (dynamicFontRenderer != null)
							{
								dynamicFontRenderer.spriteAtlas = this.m_properties.m_areaIconAtlas;
								dynamicFontRenderer.spriteBuffer = iconData;
							}
							float wrapWidth = 450f;
							// Industry gives (255,0,0), park gives (0,255,0), campus gives
							// (255,255,0); any other type stays (0,0,0).
							uifontRenderer.defaultColor = new Color32((byte)((this.m_parks.m_buffer[park].IsIndustry || this.m_parks.m_buffer[park].IsCampus) ? 255 : 0), (byte)((this.m_parks.m_buffer[park].IsPark || this.m_parks.m_buffer[park].IsCampus) ? 255 : 0), 0, byte.MaxValue);
							uifontRenderer.textScale = 1.6f;
							uifontRenderer.pixelRatio = 1f;
							uifontRenderer.processMarkup = true;
							uifontRenderer.multiLine = true;
							uifontRenderer.wordWrap = true;
							uifontRenderer.textAlign = UIHorizontalAlignment.Center;
							uifontRenderer.maxSize = new Vector2(wrapWidth, 900f);
							uifontRenderer.shadow = false;
							uifontRenderer.shadowColor = new Color32(byte.MaxValue, 0, 0, byte.MaxValue);
							uifontRenderer.shadowOffset = Vector2.one;
							Vector2 size = uifontRenderer.MeasureString(text);
							float halfWidth = size.x;
							if (size.x > wrapWidth)
							{
								halfWidth = wrapWidth + (size.x - wrapWidth) * 0.5f;
								wrapWidth = size.x;
								uifontRenderer.maxSize = new Vector2(wrapWidth, 900f);
								size = uifontRenderer.MeasureString(text);
							}
							this.m_parks.m_buffer[park].m_nameSize = size;
							vertices2.Add(new Vector3(-halfWidth, -size.y, 1f));
							vertices2.Add(new Vector3(-halfWidth, size.y, 1f));
							vertices2.Add(new Vector3(halfWidth, size.y, 1f));
							vertices2.Add(new Vector3(halfWidth, -size.y, 1f));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							colors2.Add(new Color32(0, 0, 0, byte.MaxValue));
							uvs2.Add(new Vector2(-1f, -1f));
							uvs2.Add(new Vector2(-1f, 1f));
							uvs2.Add(new Vector2(1f, 1f));
							uvs2.Add(new Vector2(1f, -1f));
							triangles2.Add(vertices2.Count - 4);
							triangles2.Add(vertices2.Count - 3);
							triangles2.Add(vertices2.Count - 1);
							triangles2.Add(vertices2.Count - 1);
							triangles2.Add(vertices2.Count - 3);
							triangles2.Add(vertices2.Count - 2);
							uifontRenderer.vectorOffset = new Vector3(wrapWidth * -0.5f, size.y * 0.5f, 0f);
							uifontRenderer.Render(text, nameData);
						}
						int vertexCount = vertices2.Count;
						int normalCount = normals2.Count;
						Vector3 location = this.m_parks.m_buffer[park].m_nameLocation;
						for (int k = nameNormalStart; k < normalCount; k++)
						{
							normals2[k] = location;
						}
						for (int l = normalCount; l < vertexCount; l++)
						{
							normals2.Add(location);
						}
						vertexCount = vertices.Count;
						normalCount = normals.Count;
						for (int m = iconNormalStart; m < normalCount; m++)
						{
							normals[m] = location;
						}
						for (int n = normalCount; n < vertexCount; n++)
						{
							normals.Add(location);
						}
					}
				}
			}
			// Meshes are created once and cleared and refilled on later rebuilds.
			if (this.m_nameMesh == null)
			{
				this.m_nameMesh = new Mesh();
			}
			this.m_nameMesh.Clear();
			this.m_nameMesh.vertices = vertices2.ToArray();
			this.m_nameMesh.normals = normals2.ToArray();
			this.m_nameMesh.colors32 = colors2.ToArray();
			this.m_nameMesh.uv = uvs2.ToArray();
			this.m_nameMesh.triangles = triangles2.ToArray();
			// Vertex positions are label-local offsets around the origin, so the bounds are set
			// explicitly: 9830.4 wide (512 × 19.2) on both ground axes and 1024 high.
			this.m_nameMesh.bounds = new Bounds(Vector3.zero, new Vector3(9830.4f, 1024f, 9830.4f));
			if (this.m_iconMesh == null)
			{
				this.m_iconMesh = new Mesh();
			}
			this.m_iconMesh.Clear();
			this.m_iconMesh.vertices = vertices.ToArray();
			this.m_iconMesh.normals = normals.ToArray();
			this.m_iconMesh.colors32 = colors.ToArray();
			this.m_iconMesh.uv = uvs.ToArray();
			this.m_iconMesh.triangles = triangles.ToArray();
			this.m_iconMesh.bounds = new Bounds(Vector3.zero, new Vector3(9830.4f, 1024f, 9830.4f));
		}
		finally
		{
			// Returns both pooled buffers even when building the meshes throws.
			nameData.Release();
			iconData.Release();
		}
	}

	/// <summary>
	/// Textures are refreshed only while some overlay shows them, so dirty rectangles build up
	/// while overlays are off and are applied once one is turned on.
	/// </summary>
	protected override void EndRenderingImpl(RenderManager.CameraInfo cameraInfo)
	{
		if (this.m_districtsVisible || this.m_districtsInfoVisible || this.m_parksVisible || this.m_parksInfoVisible)
		{
			// A rectangle counts as non-empty only when both upper bounds are at least the lower
			// ones.
			if (this.m_districtsModifiedX2 >= this.m_districtsModifiedX1 && this.m_districtsModifiedZ2 >= this.m_districtsModifiedZ1)
			{
				this.UpdateDistrictTexture();
			}
			if (this.m_parksModifiedX2 >= this.m_parksModifiedX1 && this.m_parksModifiedZ2 >= this.m_parksModifiedZ1)
			{
				this.UpdateParkTexture();
			}
		}
		if (this.m_namesVisible && this.m_namesModified)
		{
			this.UpdateNames();
		}
	}

	/// <summary>
	/// Slot 0 is never highlighted. The label position and size come from the last UpdateNames
	/// pass, so a label renamed since then uses its old size until names rebuild.
	/// </summary>
	public void RenderHighlight(RenderManager.CameraInfo cameraInfo, byte district, Color color)
	{
		if (district == 0)
		{
			return;
		}
		Vector3 nameLocation = this.m_districts.m_buffer[district].m_nameLocation;
		Vector2 nameSize = this.m_districts.m_buffer[district].m_nameSize;
		this.RenderHighlight(cameraInfo, color, nameLocation, nameSize);
	}

	/// <summary>
	/// Park counterpart of RenderHighlight, reading the park slot's label position and size
	/// instead.
	/// </summary>
	public void RenderParkHighlight(RenderManager.CameraInfo cameraInfo, byte park, Color color)
	{
		if (park == 0)
		{
			return;
		}
		Vector3 nameLocation = this.m_parks.m_buffer[park].m_nameLocation;
		Vector2 nameSize = this.m_parks.m_buffer[park].m_nameSize;
		this.RenderHighlight(cameraInfo, color, nameLocation, nameSize);
	}

	/// <summary>
	/// Inclusive cell bounds of the district area awaiting a texture update. EndRenderingImpl
	/// treats the rectangle as empty when X2 &lt; X1 or Z2 &lt; Z1.
	/// </summary>
	private int m_districtsModifiedX1;

	private int m_districtsModifiedZ1;

	private int m_districtsModifiedX2;

	private int m_districtsModifiedZ2;

	/// <summary>
	/// Inclusive cell bounds for the park texture, under the same emptiness rule as the district
	/// rectangle.
	/// </summary>
	private int m_parksModifiedX1;

	private int m_parksModifiedZ1;

	private int m_parksModifiedX2;

	private int m_parksModifiedZ2;

	/// <summary>
	/// Both are set true in Awake together with full-grid dirty rectangles.
	/// </summary>
	private bool m_fullDistrictsUpdate;

	private bool m_fullParksUpdate;

	private bool m_districtsVisible;

	private bool m_parksVisible;

	private bool m_namesVisible;

	private bool m_districtsInfoVisible;

	private bool m_parksInfoVisible;

	/// <summary>
	/// Cleared at the start of UpdateNames; while true and names are visible, EndRenderingImpl
	/// rebuilds the label meshes.
	/// </summary>
	private bool m_namesModified;

	private int m_highlightDistrict;

	private int m_highlightPark;

	/// <summary>
	/// Created once in Awake as a lock object.
	/// </summary>
	private object m_modifyLock;

	private DistrictPolicies.Policies m_highlightPolicy;

	private Texture2D m_districtTexture1;

	private Texture2D m_districtTexture2;

	private Texture2D m_parkTexture1;

	private Texture2D m_parkTexture2;

	/// <summary>
	/// Cell-sized colour scratch buffer, one Color32 for each of the 262144 grid cells.
	/// </summary>
	private Color32[] m_colorBuffer;

	private ushort[] m_distanceBuffer;

	private ushort[] m_indexBuffer;

	private DistrictManager.TempDistrictData[] m_tempData;

	/// <summary>
	/// Built by UpdateNames and freed in OnDestroy. Each vertex's normal holds its label's world
	/// location.
	/// </summary>
	private Mesh m_nameMesh;

	private Mesh m_iconMesh;

	private Material m_nameMaterial;

	private Material m_iconMaterial;

	private Material m_areaMaterial;

	private int ID_DistrictsA1;

	private int ID_DistrictsA2;

	private int ID_DistrictsB1;

	private int ID_DistrictsB2;

	private int ID_EdgeColorA;

	private int ID_AreaColorA;

	private int ID_EdgeColorB;

	private int ID_AreaColorB;

	private int ID_ColorR;

	private int ID_ColorG;

	private int ID_ColorB;

	private int ID_ColorA;

	private int ID_ColorRG;

	private int ID_DistrictMapping;

	private int ID_Highlight1;

	private int ID_Highlight2;

	private uint m_districtPoliciesSet;

	private bool m_parkGateCheckNeeded;

	private DistrictPolicies.Specialization m_industryPoliciesLoaded;

	private DistrictPolicies.Services m_servicePoliciesLoaded;

	private DistrictPolicies.Taxation m_taxationPoliciesLoaded;

	private DistrictPolicies.CityPlanning m_cityPlanningPoliciesLoaded;

	private DistrictPolicies.Special m_specialPoliciesLoaded;

	private DistrictPolicies.Event m_eventPoliciesLoaded;

	private DistrictPolicies.Park m_parkPoliciesLoaded;
}
