/*
 * Describes one placeable prop as a prefab. It validates the prefab and caches its mesh, material,
 * colours and render flags, then resolves and picks random or policy-gated variations. It also
 * computes bounds, area and pivot data from the child meshes and builds batched LOD meshes that
 * hold 1, 4, 8 or 16 copies for instanced drawing. InitializePrefab must run first: it fills the
 * cached mesh, material and flags that RefreshLevelOfDetail, InitMeshData and the rendering calls
 * read. CheckReferences resolves each variation's m_finalProp, which both GetVariation overloads
 * need before they can return anything but this prop.
 */
using UnityEngine;
using System;
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.DataBinding;
using ColossalFramework.Packaging;

public class PropInfo : PrefabInfo
{
	/// <summary>
	/// Bit flags for a parking space. Only RequireElectric is declared here.
	/// </summary>
	[Flags]
	public enum ParkingFlags
	{
		RequireElectric = 1
	}

	[Flags]
	public enum DoorType
	{
		None = 0,
		Enter = 1,
		Exit = 2,
		Both = 3,
		HangAround = 0x10 | 1,
		Animal = 0x20
	}

	/// <summary>
	/// One weighted alternative prop. m_probability is subtracted from a roll drawn with
	/// r.Int32(100u), so weights are in hundredths. m_finalProp and m_requirePolicy are not
	/// serialized; CheckReferences fills them at load time.
	/// </summary>
	[Serializable]
	public struct Variation
	{
		public PropInfo m_prop;

		public int m_probability;

		public DistrictPolicies.Event m_eventPolicy;

		[NonSerialized]
		public PropInfo m_finalProp;

		[NonSerialized]
		public bool m_requirePolicy;
	}

	[Serializable]
	public struct ParkingSpace
	{
		public VehicleInfo.VehicleType m_type;

		[BitMask]
		public ParkingFlags m_flags;

		public Vector3 m_position;

		public Vector3 m_direction;

		public Vector3 m_size;
	}

	[Serializable]
	public struct SpecialPlace
	{
		public CitizenInstance.Flags m_specialFlags;

		public Vector3 m_position;

		public Vector3 m_direction;
	}

	[Serializable]
	public struct Effect
	{
		public EffectInfo m_effect;

		public Vector3 m_position;

		public Vector3 m_direction;
	}

	/// <summary>
	/// Shared with every prop that uses the same mesh. The first prop to initialize becomes its
	/// m_propInfo owner, and InitializePrefab rejects a later prop that shares it with a different
	/// mesh.
	/// </summary>
	public PropInfoGen m_generatedInfo;

	public ItemClass m_class;

	[CustomizableProperty("Availability", "Prop general")]
	public ItemClass.Availability m_availableIn = ItemClass.Availability.All;

	public ItemClass.Placement m_placementStyle;

	[CustomizableProperty("Min scale", "Prop general")]
	public float m_minScale = 1f;

	[CustomizableProperty("Max scale", "Prop general")]
	public float m_maxScale = 1f;

	[CustomizableProperty("Always active", "Effects")]
	public bool m_alwaysActive;

	[CustomizableProperty("Use color variations", "Prop general")]
	public bool m_useColorVariations = true;

	[CustomizableProperty("Create ruining", "Prop general")]
	public bool m_createRuining = true;

	public bool m_lodHasDifferentShader;

	public bool m_surviveCollapse;

	public GameObject m_lodObject;

	public DoorType m_doorType;

	public Variation[] m_variations;

	public ParkingSpace[] m_parkingSpaces;

	public SpecialPlace[] m_specialPlaces;

	public Effect[] m_effects;

	public CitizenInfo[] m_creatures;

	public LightEffect.BlinkType m_illuminationBlinkType;

	public Vector2 m_illuminationOffRange = new Vector2(1000f, 1000f);

	[NonSerialized]
	public Mesh m_mesh;

	[NonSerialized]
	public Material m_material;

	[NonSerialized]
	public Mesh m_lodMesh;

	[NonSerialized]
	public Material m_lodMaterial;

	/// <summary>
	/// The four candidate tints GetColor(ref Randomizer) picks from. They are all the same when
	/// m_useColorVariations is false. GetVariation can overwrite them for team-ad variations.
	/// </summary>
	[NonSerialized]
	public Color m_color0;

	[NonSerialized]
	public Color m_color1;

	[NonSerialized]
	public Color m_color2;

	[NonSerialized]
	public Color m_color3;

	/// <summary>
	/// m_isDecal, m_isMarker, m_requireHeightMap and m_requireWaterMap are all derived from the
	/// material's RenderType tag in InitializePrefab.
	/// </summary>
	[NonSerialized]
	public bool m_isDecal;

	[NonSerialized]
	public bool m_isMarker;

	/// <summary>
	/// Filled only when the material's RenderType tag is RotatingProp; otherwise it stays null.
	/// </summary>
	[NonSerialized]
	public Vector4[] m_rollLocation;

	[NonSerialized]
	public Vector4[] m_rollParams;

	[NonSerialized]
	public bool m_requireHeightMap;

	[NonSerialized]
	public bool m_requireWaterMap;

	/// <summary>
	/// Capped at 1000 by RefreshLevelOfDetail, including after effect distances are folded in.
	/// </summary>
	[NonSerialized]
	public float m_maxRenderDistance;

	[NonSerialized]
	public float m_lodRenderDistance;

	[NonSerialized]
	public bool m_hasRenderer;

	[NonSerialized]
	public bool m_hasEffects;

	/// <summary>
	/// -1 unless some effect reports a group layer; when several do, the last one in m_effects
	/// wins.
	/// </summary>
	[NonSerialized]
	public int m_effectLayer;

	/// <summary>
	/// Batched copies of the LOD mesh holding 1, 4, 8 and 16 instances. This prop creates them in
	/// InitMeshData or InitMeshDataDecal and destroys them in DestroyPrefab.
	/// </summary>
	[NonSerialized]
	public Mesh m_lodMeshCombined1;

	[NonSerialized]
	public Mesh m_lodMeshCombined4;

	[NonSerialized]
	public Mesh m_lodMeshCombined8;

	[NonSerialized]
	public Mesh m_lodMeshCombined16;

	[NonSerialized]
	public Material m_lodMaterialCombined;

	/// <summary>
	/// Per-batch buffers of 16 entries, matching the largest combined mesh. m_lodCount, m_lodMin
	/// and m_lodMax are reset alongside them in InitializePrefab.
	/// </summary>
	[NonSerialized]
	public Vector4[] m_lodLocations;

	[NonSerialized]
	public Vector4[] m_lodObjectIndices;

	[NonSerialized]
	public Vector4[] m_lodColors;

	[NonSerialized]
	public int m_lodCount;

	[NonSerialized]
	public Vector3 m_lodMin;

	[NonSerialized]
	public Vector3 m_lodMax;

	[NonSerialized]
	public Texture m_lodHeightMap;

	[NonSerialized]
	public Vector4 m_lodHeightMapping;

	[NonSerialized]
	public Vector4 m_lodSurfaceMapping;

	[NonSerialized]
	public Texture m_lodWaterHeightMap;

	[NonSerialized]
	public Vector4 m_lodWaterHeightMapping;

	[NonSerialized]
	public Vector4 m_lodWaterSurfaceMapping;

	/// <summary>
	/// Validates the prefab and caches everything the rendering path reads. It throws
	/// PrefabException when the class, generated info, mesh or material is missing, or when the
	/// generated info has zero size. Mesh data is read only when m_mesh is still null and a
	/// Renderer exists, so a prop without a renderer skips straight to the LOD and effect setup.
	/// </summary>
	public override void InitializePrefab()
	{
		base.InitializePrefab();

		if (m_class == null)
		{
			throw new PrefabException(this, "Class missing");
		}
		if (m_generatedInfo == null)
		{
			throw new PrefabException(this, "Generated info missing");
		}

		m_hasRenderer = (GetComponent<Renderer>() != null);
		if (m_mesh == null && m_hasRenderer)
		{
			m_mesh = GetComponent<MeshFilter>().sharedMesh;
			m_material = GetComponent<Renderer>().sharedMaterial;

			if (m_mesh == null)
			{
				throw new PrefabException(this, "Mesh missing");
			}
			if (m_material == null)
			{
				throw new PrefabException(this, "Material missing");
			}

			// With variations off, all four slots hold the plain material colour, so GetColor
			// returns the same tint whatever it rolls.
			if (m_useColorVariations)
			{
				m_color0 = m_material.GetColor("_ColorV0");
				m_color1 = m_material.GetColor("_ColorV1");
				m_color2 = m_material.GetColor("_ColorV2");
				m_color3 = m_material.GetColor("_ColorV3");
			}
			else
			{
				m_color0 = m_material.color;
				m_color1 = m_material.color;
				m_color2 = m_material.color;
				m_color3 = m_material.color;
			}

			string tag = m_material.GetTag("RenderType", false);
			m_isDecal = (tag == "Decal");
			m_isMarker = (tag == "Marker");
			// A Floating prop needs the water map and also the height map, because
			// m_requireHeightMap is true when the tag is Floating or Fence.
			m_requireWaterMap = (tag == "Floating");
			m_requireHeightMap = (m_requireWaterMap || tag == "Fence");

			if (tag == "RotatingProp")
			{
				m_rollLocation = new Vector4[4];
				m_rollLocation[0] = m_material.GetVector("_RollLocation0");
				m_rollLocation[1] = m_material.GetVector("_RollLocation1");
				m_rollLocation[2] = m_material.GetVector("_RollLocation2");
				m_rollLocation[3] = m_material.GetVector("_RollLocation3");
				m_rollParams = new Vector4[4];
				m_rollParams[0] = m_material.GetVector("_RollParams0");
				m_rollParams[1] = m_material.GetVector("_RollParams1");
				m_rollParams[2] = m_material.GetVector("_RollParams2");
				m_rollParams[3] = m_material.GetVector("_RollParams3");
			}

			if (m_generatedInfo.m_size == Vector3.zero)
			{
				throw new PrefabException(this, "Generated info has zero size");
			}
			// The first prop to reach this point claims the shared generated info. Any later prop
			// that shares it must use the identical mesh, because its bounds and area were
			// computed from that mesh.
			if (m_generatedInfo.m_propInfo != null)
			{
				if (m_generatedInfo.m_propInfo.m_mesh != m_mesh)
				{
					throw new PrefabException(this, "Same generated info but different mesh (" + m_generatedInfo.m_propInfo.gameObject.name + ")");
				}
			}
			else
			{
				m_generatedInfo.m_propInfo = this;
			}

			Texture2D diffuseTexture = m_material.mainTexture as Texture2D;
			if (diffuseTexture != null && diffuseTexture.format == TextureFormat.DXT5)
			{
				CODebugBase<LogChannel>.Warn(LogChannel.Core, "Diffuse is DXT5: " + base.gameObject.name, base.gameObject);
			}
		}

		if (m_lodObject != null)
		{
			m_lodMesh = m_lodObject.GetComponent<MeshFilter>().sharedMesh;
			m_lodMaterial = m_lodObject.GetComponent<Renderer>().sharedMaterial;

			// The XOR warns in two cases: the shaders differ while m_lodHasDifferentShader is
			// false, or they match while it is true.
			if ((m_lodMaterial.shader != m_material.shader) ^ m_lodHasDifferentShader)
			{
				CODebugBase<LogChannel>.Warn(LogChannel.Core, "LOD shader mismatch: " + base.gameObject.name, base.gameObject);
			}
		}
		else if (m_hasRenderer && !m_isDecal && !m_isMarker)
		{
			CODebugBase<LogChannel>.Warn(LogChannel.Core, "LOD missing: " + base.gameObject.name, base.gameObject);
		}

		// This has to run after m_lodMesh is set, because the LOD distance is a quarter of the max
		// distance only when a LOD mesh exists.
		RefreshLevelOfDetail();

		m_effectLayer = -1;
		if (m_effects != null)
		{
			// m_hasEffects is true for any non-empty array, even if every entry is null.
			m_hasEffects = (m_effects.Length != 0);
			for (int i = 0; i < m_effects.Length; i++)
			{
				if (m_effects[i].m_effect != null)
				{
					m_effects[i].m_effect.InitializeEffect();
					int groupLayer = m_effects[i].m_effect.GroupLayer();
					if (groupLayer != -1)
					{
						m_effectLayer = groupLayer;
					}
				}
			}
		}
		else
		{
			m_hasEffects = false;
		}

		m_lodLocations = new Vector4[16];
		m_lodObjectIndices = new Vector4[16];
		m_lodColors = new Vector4[16];
		m_lodCount = 0;
		// The inverted extremes make the first expansion of the bounds replace both corners.
		m_lodMin = new Vector3(100000f, 100000f, 100000f);
		m_lodMax = new Vector3(-100000f, -100000f, -100000f);
	}

	/// <summary>
	/// Destroys only what this prop created itself, the combined meshes and the combined material,
	/// and releases its effects. It drops references to the shared assets without destroying them,
	/// and gives up ownership of the generated info only when this prop holds it.
	/// </summary>
	public override void DestroyPrefab()
	{
		if (m_lodMeshCombined1 != null)
		{
			Destroy(m_lodMeshCombined1);
			m_lodMeshCombined1 = null;
		}
		if (m_lodMeshCombined4 != null)
		{
			Destroy(m_lodMeshCombined4);
			m_lodMeshCombined4 = null;
		}
		if (m_lodMeshCombined8 != null)
		{
			Destroy(m_lodMeshCombined8);
			m_lodMeshCombined8 = null;
		}
		if (m_lodMeshCombined16 != null)
		{
			Destroy(m_lodMeshCombined16);
			m_lodMeshCombined16 = null;
		}

		if (m_lodMaterialCombined != null)
		{
			Destroy(m_lodMaterialCombined);
			m_lodMaterialCombined = null;
		}

		if (m_effects != null)
		{
			for (int i = 0; i < m_effects.Length; i++)
			{
				if (m_effects[i].m_effect != null)
				{
					m_effects[i].m_effect.ReleaseEffect();
				}
			}
		}

		m_mesh = null;
		m_material = null;
		m_lodMesh = null;
		m_lodMaterial = null;
		m_lodHeightMap = null;
		m_lodWaterHeightMap = null;

		if (m_generatedInfo != null && m_generatedInfo.m_propInfo == this)
		{
			m_generatedInfo.m_propInfo = null;
		}

		base.DestroyPrefab();
	}

	/// <summary>
	/// Derives render distances from the mesh's surface area. With lodFactor 100 and a triangle
	/// area of 4, the max distance is sqrt(4) * 100 + 100 = 300, and the LOD distance is 75 when a
	/// LOD mesh exists. A zero area falls back to 1000. Effects can raise the max distance, up to
	/// 1000, but the LOD distance is taken before that, so effects never change it.
	/// </summary>
	public override void RefreshLevelOfDetail()
	{
		float lodFactor = RenderManager.LevelOfDetailFactor * 100f;

		if (m_generatedInfo.m_triangleArea == 0f)
		{
			m_maxRenderDistance = 1000f;
		}
		else
		{
			m_maxRenderDistance = Mathf.Sqrt(m_generatedInfo.m_triangleArea) * lodFactor + 100f;
			m_maxRenderDistance = Mathf.Min(1000f, m_maxRenderDistance);
		}

		if (m_isDecal || m_isMarker)
		{
			m_lodRenderDistance = 0f;
		}
		else if (m_lodMesh != null)
		{
			m_lodRenderDistance = m_maxRenderDistance * 0.25f;
		}
		else
		{
			m_lodRenderDistance = m_maxRenderDistance;
		}

		if (m_effects != null)
		{
			for (int i = 0; i < m_effects.Length; i++)
			{
				if (m_effects[i].m_effect != null)
				{
					m_maxRenderDistance = Mathf.Max(m_maxRenderDistance, m_effects[i].m_effect.RenderDistance());
				}
			}
			m_maxRenderDistance = Mathf.Min(1000f, m_maxRenderDistance);
		}
	}

	/// <summary>
	/// Resolves each variation's m_finalProp: it uses the referenced prop directly if it is
	/// initialized, otherwise it looks up a loaded prop with the same name. An unresolved reference
	/// throws, unless the variation is gated on an event policy that DistrictManager reports as not
	/// loaded; then m_finalProp stays null and GetVariation passes over it.
	/// </summary>
	public override void CheckReferences()
	{
		if (m_variations != null)
		{
			for (int i = 0; i < m_variations.Length; i++)
			{
				if (m_variations[i].m_prop != null)
				{
					if (m_variations[i].m_eventPolicy != DistrictPolicies.Event.None)
					{
						m_variations[i].m_requirePolicy = true;
					}

					if (m_variations[i].m_prop.m_prefabInitialized)
					{
						m_variations[i].m_finalProp = m_variations[i].m_prop;
					}
					else
					{
						m_variations[i].m_finalProp = PrefabCollection<PropInfo>.FindLoaded(m_variations[i].m_prop.gameObject.name);
					}

					if (m_variations[i].m_finalProp == null)
					{
						if (m_variations[i].m_requirePolicy && m_variations[i].m_eventPolicy != DistrictPolicies.Event.None && !Singleton<DistrictManager>.instance.IsPolicyLoaded(m_variations[i].m_eventPolicy))
						{
							continue;
						}
						throw new PrefabException(this, "Referenced prop is not loaded (" + m_variations[i].m_prop.gameObject.name + ")");
					}
				}
			}
		}
	}

	/// <summary>
	/// Weighted pick among variations using a cumulative roll. With probabilities 30 and 50 and a
	/// roll of 40, the first step leaves 10 and the second gives -40, so the second variation wins.
	/// If the weights never cover the roll, for example 90 against a total of 80, this prop is
	/// returned. A winner with a null m_finalProp leaves the roll negative, so the next variation
	/// with a resolved prop is taken. The chosen prop is resolved again recursively, so it can have
	/// its own variations.
	/// </summary>
	public PropInfo GetVariation(ref Randomizer r, ref District district, byte park = 0)
	{
		if (m_variations != null && m_variations.Length > 0)
		{
			int roll = r.Int32(100u);
			DistrictPolicies.Event eventPolicies = Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_eventPolicies;
			DistrictPark.ParkType parkType = Singleton<DistrictManager>.instance.m_parks.m_buffer[park].m_parkType;
			// Park event policies apply only for a non-zero park that is a campus other than the
			// generic type. Otherwise, or when the park has no event policies set, the district's
			// policies decide.
			bool useParkPolicies = park != 0 && Singleton<DistrictManager>.instance.m_parks.m_buffer[park].IsCampus && parkType != DistrictPark.ParkType.GenericCampus;
			for (int i = 0; i < m_variations.Length; i++)
			{
				int probability = m_variations[i].m_probability;
				if (m_variations[i].m_requirePolicy && m_variations[i].m_eventPolicy != DistrictPolicies.Event.None)
				{
					if (useParkPolicies && eventPolicies != DistrictPolicies.Event.None)
					{
						// While the park has SponsorAd active, any variation whose policy includes
						// a team ad is suppressed.
						if ((m_variations[i].m_eventPolicy & (DistrictPolicies.Event.Team01Ad | DistrictPolicies.Event.Team02Ad | DistrictPolicies.Event.Team03Ad | DistrictPolicies.Event.Team04Ad | DistrictPolicies.Event.Team05Ad | DistrictPolicies.Event.Team06Ad | DistrictPolicies.Event.Team07Ad)) != DistrictPolicies.Event.None && (eventPolicies & DistrictPolicies.Event.SponsorAd) != DistrictPolicies.Event.None)
						{
							probability = 0;
						}
						if ((eventPolicies & m_variations[i].m_eventPolicy) == DistrictPolicies.Event.None)
						{
							probability = 0;
						}
					}
					else if ((district.m_eventPolicies & m_variations[i].m_eventPolicy) == DistrictPolicies.Event.None)
					{
						probability = 0;
					}
				}
				// A gated variation whose policy is inactive has probability 0 here, so it
				// consumes none of the roll and can never be chosen.
				roll -= probability;
				if (roll < 0)
				{
					PropInfo propInfo = m_variations[i].m_finalProp;
					if (propInfo != null)
					{
						switch (m_variations[i].m_eventPolicy)
						{
						case DistrictPolicies.Event.Team01Ad:
						case DistrictPolicies.Event.Team02Ad:
						case DistrictPolicies.Event.Team03Ad:
						case DistrictPolicies.Event.Team04Ad:
						case DistrictPolicies.Event.Team05Ad:
						case DistrictPolicies.Event.Team06Ad:
						case DistrictPolicies.Event.Team07Ad:
						{
							Color color = GetColor(ref r, park, m_variations[i].m_eventPolicy);
							// This writes the chosen team colour into the shared fields of the
							// chosen prop, so it stays set on that prop for later callers until it
							// is overwritten again.
							propInfo.m_color0 = (propInfo.m_color1 = (propInfo.m_color2 = (propInfo.m_color3 = color)));
							break;
						}
						}

						return propInfo.GetVariation(ref r, ref district, park);
					}
				}
			}
		}
		return this;
	}

	/// <summary>
	/// The same cumulative roll as the district overload, but with no policy gating: every
	/// variation counts at its stored weight.
	/// </summary>
	public PropInfo GetVariation(ref Randomizer r)
	{
		if (m_variations != null && m_variations.Length > 0)
		{
			int roll = r.Int32(100u);
			for (int i = 0; i < m_variations.Length; i++)
			{
				roll -= m_variations[i].m_probability;
				if (roll < 0)
				{
					PropInfo propInfo = m_variations[i].m_finalProp;
					if (propInfo != null)
					{
						return propInfo.GetVariation(ref r);
					}
				}
			}
		}
		return this;
	}

	/// <summary>
	/// Picks one of the four cached tints with equal odds. The default branch returns m_color0 for
	/// any value outside 0–3.
	/// </summary>
	public Color GetColor(ref Randomizer r)
	{
		switch (r.Int32(4u))
		{
		case 0:
			return m_color0;
		case 1:
			return m_color1;
		case 2:
			return m_color2;
		case 3:
			return m_color3;
		default:
			return m_color0;
		}
	}

	/// <summary>
	/// Tint for a team-ad variation. A campus park with a non-zero m_sports uses its own varsity
	/// colour. Otherwise, if district 0 has the policy, the first campus in the park buffer that
	/// has the same event policy and the VarsitySportsAds park policy supplies the colour. Failing
	/// both, it falls back to a random variation colour.
	/// </summary>
	public Color GetColor(ref Randomizer r, byte park, DistrictPolicies.Event policy)
	{
		DistrictManager districtManager = Singleton<DistrictManager>.instance;
		if (park != 0 && districtManager.m_parks.m_buffer[park].IsCampus && districtManager.m_parks.m_buffer[park].m_sports != 0)
		{
			return districtManager.m_parks.m_buffer[park].m_varsityColor;
		}
		if ((districtManager.m_districts.m_buffer[0].m_eventPolicies & policy) != DistrictPolicies.Event.None)
		{
			for (int i = 0; i < districtManager.m_parks.m_buffer.Length; i++)
			{
				if (districtManager.m_parks.m_buffer[i].IsCampus && (districtManager.m_parks.m_buffer[i].m_eventPolicies & policy) != DistrictPolicies.Event.None && (districtManager.m_parks.m_buffer[i].m_parkPolicies & DistrictPolicies.Park.VarsitySportsAds) != 0)
				{
					return districtManager.m_parks.m_buffer[i].m_varsityColor;
				}
			}
		}
		return GetColor(ref r);
	}

	/// <summary>
	/// Includes inactive children, because the true argument asks for them.
	/// </summary>
	public void CalculateGeneratedInfo()
	{
		CalculateGeneratedInfo(GetComponentsInChildren<MeshFilter>(true));
	}

	/// <summary>
	/// Fills the generated info from the given meshes. The bounds start at zero, so they always
	/// contain the origin. The size is symmetric around the origin: x values from -1 to 3 give a
	/// width of 2 * max(1, 3) = 6. The centre sits at half of the highest y. The triangle and UV
	/// areas are summed over all triangles.
	/// </summary>
	public void CalculateGeneratedInfo(MeshFilter[] filters)
	{
		float minX = 0f;
		float maxX = 0f;
		float maxY = 0f;
		float minZ = 0f;
		float maxZ = 0f;
		for (int i = 0; i < filters.Length; i++)
		{
			Vector3[] vertices = filters[i].sharedMesh.vertices;
			for (int j = 0; j < vertices.Length; j++)
			{
				minX = Mathf.Min(minX, vertices[j].x);
				maxX = Mathf.Max(maxX, vertices[j].x);
				maxY = Mathf.Max(maxY, vertices[j].y);
				minZ = Mathf.Min(minZ, vertices[j].z);
				maxZ = Mathf.Max(maxZ, vertices[j].z);
			}
		}
		m_generatedInfo.m_center = new Vector3(0f, maxY * 0.5f, 0f);
		m_generatedInfo.m_size = new Vector3(Mathf.Max(-minX, maxX) * 2f, maxY, Mathf.Max(-minZ, maxZ) * 2f);
		m_generatedInfo.m_triangleArea = 0f;
		m_generatedInfo.m_uvmapArea = 0f;
		Vector4[] pivots = new Vector4[4];
		for (int k = 0; k < filters.Length; k++)
		{
			Vector3[] vertices = filters[k].sharedMesh.vertices;
			Vector2[] uv = filters[k].sharedMesh.uv;
			Color32[] colors = filters[k].sharedMesh.colors32;
			int[] triangles = filters[k].sharedMesh.triangles;
			for (int l = 0; l < triangles.Length; l += 3)
			{
				int index0 = triangles[l];
				int index1 = triangles[l + 1];
				int index2 = triangles[l + 2];
				m_generatedInfo.m_triangleArea += Triangle3.Area(vertices[index0], vertices[index1], vertices[index2]);
				m_generatedInfo.m_uvmapArea += Triangle2.Area(uv[index0], uv[index1], uv[index2]);
			}
			// Vertices whose blue colour channel is 0 are averaged into four pivot points, chosen
			// by the green channel as (g + 32) >> 6 capped at 3. For example, g 0–31 goes to pivot
			// 0, 32–95 to 1, 96–159 to 2, and 160 or above to 3. The w component counts the
			// vertices added.
			for (int m = 0; m < colors.Length; m++)
			{
				if (colors[m].b == 0)
				{
					Vector4 vertex = vertices[m];
					vertex.w = 1f;
					pivots[Mathf.Min(3, colors[m].g + 32 >> 6)] += vertex;
				}
			}
		}
		for (int n = 0; n < 4; n++)
		{
			// Divides each sum by its count in w to get the average. A pivot that no vertex
			// reached stays the zero vector.
			if (pivots[n].w != 0f)
			{
				pivots[n] /= pivots[n].w;
			}
		}
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			Material[] sharedMaterials = renderers[i].sharedMaterials;
			foreach (Material material in sharedMaterials)
			{
				// Only materials whose shader name starts with Custom/Props/Prop get the computed
				// pivots as _RollLocation0–3. A material with the OVERRIDE_PIVOTS_ON keyword keeps
				// its own values.
				if (!material.shader.name.StartsWith("Custom/Props/Prop"))
				{
					continue;
				}
				string[] shaderKeywords = material.shaderKeywords;
				bool overridePivots = false;
				foreach (string keyword in shaderKeywords)
				{
					if (keyword == "OVERRIDE_PIVOTS_ON")
					{
						overridePivots = true;
					}
				}
				if (overridePivots)
				{
					continue;
				}
				for (int j = 0; j < 4; j++)
				{
					material.SetVector("_RollLocation" + j, pivots[j]);
				}
			}
		}
	}

	/// <summary>
	/// Builds the batched meshes for decals and markers from the main mesh, not a LOD mesh. UVs are
	/// zero and colours are white. Each copy's alpha is its index times 16, so copy 3 gets 48 and
	/// copy 15 gets 240, which sets one copy apart from another in the combined mesh. Mesh objects
	/// and the combined material are created once and reused on later calls.
	/// </summary>
	private void InitMeshDataDecal()
	{
		if (m_lodMeshCombined1 == null)
		{
			m_lodMeshCombined1 = new Mesh();
		}
		if (m_lodMeshCombined4 == null)
		{
			m_lodMeshCombined4 = new Mesh();
		}
		if (m_lodMeshCombined8 == null)
		{
			m_lodMeshCombined8 = new Mesh();
		}
		if (m_lodMeshCombined16 == null)
		{
			m_lodMeshCombined16 = new Mesh();
		}
		if (m_lodMaterialCombined == null)
		{
			m_lodMaterialCombined = new Material(m_material);
			m_lodMaterialCombined.EnableKeyword("MULTI_INSTANCE");
		}
		Vector3[] vertices = m_mesh.vertices;
		int[] triangles = m_mesh.triangles;
		int vertexCount = vertices.Length;
		int triangleCount = triangles.Length;
		// Sixteen copies of the mesh go into one combined mesh, and the total has to stay within
		// the 16-bit index range. Example: a mesh with 4062 vertices passes (16 * 4062 = 64992), one
		// with 4063 fails (65008).
		if (vertexCount * 16 > 65000)
		{
			throw new PrefabException(this, "LOD has too many vertices");
		}
		RenderGroup.MeshData data1 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount, triangleCount);
		RenderGroup.MeshData data4 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount * 4, triangleCount * 4);
		RenderGroup.MeshData data8 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount * 8, triangleCount * 8);
		RenderGroup.MeshData data16 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount * 16, triangleCount * 16);
		int vertexIndex = 0;
		int triangleIndex = 0;
		// One pass writes each copy into every buffer large enough to hold it. The shared
		// vertexIndex and triangleIndex stay valid in the smaller buffers, because copies 0–3 sit
		// at the same offsets in all of them. Adding vertexIndex to each triangle index points
		// that copy's triangles at its own vertices.
		for (int i = 0; i < 16; i++)
		{
			Color32 color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, (byte)(i * 16));
			for (int j = 0; j < triangleCount; j++)
			{
				if (i < 1)
				{
					data1.m_triangles[triangleIndex] = triangles[j] + vertexIndex;
				}
				if (i < 4)
				{
					data4.m_triangles[triangleIndex] = triangles[j] + vertexIndex;
				}
				if (i < 8)
				{
					data8.m_triangles[triangleIndex] = triangles[j] + vertexIndex;
				}
				if (i < 16)
				{
					data16.m_triangles[triangleIndex] = triangles[j] + vertexIndex;
				}
				triangleIndex++;
			}
			for (int k = 0; k < vertexCount; k++)
			{
				if (i < 1)
				{
					data1.m_vertices[vertexIndex] = vertices[k];
					data1.m_uvs[vertexIndex] = Vector2.zero;
					data1.m_colors[vertexIndex] = color;
				}
				if (i < 4)
				{
					data4.m_vertices[vertexIndex] = vertices[k];
					data4.m_uvs[vertexIndex] = Vector2.zero;
					data4.m_colors[vertexIndex] = color;
				}
				if (i < 8)
				{
					data8.m_vertices[vertexIndex] = vertices[k];
					data8.m_uvs[vertexIndex] = Vector2.zero;
					data8.m_colors[vertexIndex] = color;
				}
				if (i < 16)
				{
					data16.m_vertices[vertexIndex] = vertices[k];
					data16.m_uvs[vertexIndex] = Vector2.zero;
					data16.m_colors[vertexIndex] = color;
				}
				vertexIndex++;
			}
		}
		data1.PopulateMesh(m_lodMeshCombined1);
		data4.PopulateMesh(m_lodMeshCombined4);
		data8.PopulateMesh(m_lodMeshCombined8);
		data16.PopulateMesh(m_lodMeshCombined16);
	}

	/// <summary>
	/// Builds the batched LOD meshes and points the combined material at the shared atlases. Decals
	/// and markers take the separate path, and a prop without a LOD mesh and material returns
	/// without building anything. Each texture or rect is assigned only if the combined material
	/// has that property. Calling this again rebuilds the mesh contents and reassigns the atlases.
	/// </summary>
	public void InitMeshData(Rect atlasRect, Texture2D rgbAtlas, Texture2D xysAtlas, Texture2D aciAtlas)
	{
		if (m_isDecal || m_isMarker)
		{
			InitMeshDataDecal();
			return;
		}
		if (m_lodMesh == null || m_lodMaterial == null)
		{
			return;
		}
		if (m_lodMeshCombined1 == null)
		{
			m_lodMeshCombined1 = new Mesh();
		}
		if (m_lodMeshCombined4 == null)
		{
			m_lodMeshCombined4 = new Mesh();
		}
		if (m_lodMeshCombined8 == null)
		{
			m_lodMeshCombined8 = new Mesh();
		}
		if (m_lodMeshCombined16 == null)
		{
			m_lodMeshCombined16 = new Mesh();
		}
		if (m_lodMaterialCombined == null)
		{
			string[] keywords = null;
			if (m_lodMaterial != null)
			{
				m_lodMaterialCombined = new Material(m_lodMaterial);
				keywords = m_lodMaterial.shaderKeywords;
			}
			else
			{
				m_lodMaterialCombined = new Material(m_material);
				keywords = m_material.shaderKeywords;
			}
			for (int i = 0; i < keywords.Length; i++)
			{
				m_lodMaterialCombined.EnableKeyword(keywords[i]);
			}
			m_lodMaterialCombined.EnableKeyword("MULTI_INSTANCE");
		}
		if (m_lodMaterialCombined.HasProperty(Singleton<PropManager>.instance.ID_MainTex))
		{
			m_lodMaterialCombined.SetTexture(Singleton<PropManager>.instance.ID_MainTex, rgbAtlas);
		}
		if (m_lodMaterialCombined.HasProperty(Singleton<PropManager>.instance.ID_XYSMap))
		{
			m_lodMaterialCombined.SetTexture(Singleton<PropManager>.instance.ID_XYSMap, xysAtlas);
		}
		if (m_lodMaterialCombined.HasProperty(Singleton<PropManager>.instance.ID_ACIMap))
		{
			m_lodMaterialCombined.SetTexture(Singleton<PropManager>.instance.ID_ACIMap, aciAtlas);
		}
		if (m_lodMaterialCombined.HasProperty(Singleton<PropManager>.instance.ID_AtlasRect))
		{
			m_lodMaterialCombined.SetVector(Singleton<PropManager>.instance.ID_AtlasRect, new Vector4(atlasRect.x, atlasRect.y, atlasRect.width, atlasRect.height));
		}
		Vector3[] vertices = m_lodMesh.vertices;
		Vector3[] normals = m_lodMesh.normals;
		Vector4[] tangents = m_lodMesh.tangents;
		Vector2[] uv = m_lodMesh.uv;
		Color32[] colors = m_lodMesh.colors32;
		int[] triangles = m_lodMesh.triangles;
		int vertexCount = vertices.Length;
		int triangleCount = triangles.Length;
		if (vertexCount * 16 > 65000)
		{
			throw new PrefabException(this, "LOD has too many vertices");
		}
		// A LOD mesh without per-vertex colours gets opaque white, so the loop below can still
		// overwrite each alpha with the copy index.
		if (colors.Length != vertexCount)
		{
			colors = new Color32[vertexCount];
			for (int j = 0; j < colors.Length; j++)
			{
				colors[j] = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
			}
		}
		// Remaps UVs into the atlas cell. With a rect x of 0.5 and a width of 0.25, u = 0.4
		// becomes 0.5 + 0.25 * 0.4 = 0.6. Unity's Mesh.uv returns a copy, so m_lodMesh itself is
		// left unchanged.
		for (int k = 0; k < vertexCount; k++)
		{
			Vector2 texCoord = uv[k];
			texCoord.x = atlasRect.x + atlasRect.width * texCoord.x;
			texCoord.y = atlasRect.y + atlasRect.height * texCoord.y;
			uv[k] = texCoord;
		}
		RenderGroup.MeshData data1 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Normals | RenderGroup.VertexArrays.Tangents | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount, triangleCount);
		RenderGroup.MeshData data4 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Normals | RenderGroup.VertexArrays.Tangents | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount * 4, triangleCount * 4);
		RenderGroup.MeshData data8 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Normals | RenderGroup.VertexArrays.Tangents | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount * 8, triangleCount * 8);
		RenderGroup.MeshData data16 = new RenderGroup.MeshData(RenderGroup.VertexArrays.Vertices | RenderGroup.VertexArrays.Normals | RenderGroup.VertexArrays.Tangents | RenderGroup.VertexArrays.Uvs | RenderGroup.VertexArrays.Colors, vertexCount * 16, triangleCount * 16);
		int vertexIndex = 0;
		int triangleIndex = 0;
		// Same layout as the decal path, but it also copies normals and tangents and keeps each
		// vertex's RGB colour. Only alpha is replaced, with the copy index times 16.
		for (int l = 0; l < 16; l++)
		{
			byte alpha = (byte)(l * 16);
			for (int m = 0; m < triangleCount; m++)
			{
				if (l < 1)
				{
					data1.m_triangles[triangleIndex] = triangles[m] + vertexIndex;
				}
				if (l < 4)
				{
					data4.m_triangles[triangleIndex] = triangles[m] + vertexIndex;
				}
				if (l < 8)
				{
					data8.m_triangles[triangleIndex] = triangles[m] + vertexIndex;
				}
				if (l < 16)
				{
					data16.m_triangles[triangleIndex] = triangles[m] + vertexIndex;
				}
				triangleIndex++;
			}
			for (int n = 0; n < vertexCount; n++)
			{
				Color32 color = colors[n];
				color.a = alpha;
				if (l < 1)
				{
					data1.m_vertices[vertexIndex] = vertices[n];
					data1.m_normals[vertexIndex] = normals[n];
					data1.m_tangents[vertexIndex] = tangents[n];
					data1.m_uvs[vertexIndex] = uv[n];
					data1.m_colors[vertexIndex] = color;
				}
				if (l < 4)
				{
					data4.m_vertices[vertexIndex] = vertices[n];
					data4.m_normals[vertexIndex] = normals[n];
					data4.m_tangents[vertexIndex] = tangents[n];
					data4.m_uvs[vertexIndex] = uv[n];
					data4.m_colors[vertexIndex] = color;
				}
				if (l < 8)
				{
					data8.m_vertices[vertexIndex] = vertices[n];
					data8.m_normals[vertexIndex] = normals[n];
					data8.m_tangents[vertexIndex] = tangents[n];
					data8.m_uvs[vertexIndex] = uv[n];
					data8.m_colors[vertexIndex] = color;
				}
				if (l < 16)
				{
					data16.m_vertices[vertexIndex] = vertices[n];
					data16.m_normals[vertexIndex] = normals[n];
					data16.m_tangents[vertexIndex] = tangents[n];
					data16.m_uvs[vertexIndex] = uv[n];
					data16.m_colors[vertexIndex] = color;
				}
				vertexIndex++;
			}
		}
		data1.PopulateMesh(m_lodMeshCombined1);
		data4.PopulateMesh(m_lodMeshCombined4);
		data8.PopulateMesh(m_lodMeshCombined8);
		data16.PopulateMesh(m_lodMeshCombined16);
	}

	/// <summary>
	/// Draws a single preview instance of this prop at height 60, with scale 1, angle 0 and the
	/// first colour. It also passes the terrain height mapping when the material needs the height
	/// map.
	/// </summary>
	public override void RenderMesh(RenderManager.CameraInfo cameraInfo)
	{
		InstanceID empty = InstanceID.Empty;
		Vector3 position = new Vector3(0f, 60f, 0f);
		Vector4 colorLocation = RenderManager.GetColorLocation(0u);
		if (m_requireHeightMap)
		{
			Singleton<TerrainManager>.instance.GetHeightMapping(position, out var texture, out var scale, out var heightOffset);
			PropInstance.RenderInstance(cameraInfo, this, empty, position, 1f, 0f, m_color0, colorLocation, true, texture, scale, heightOffset);
		}
		else
		{
			PropInstance.RenderInstance(cameraInfo, this, empty, position, 1f, 0f, m_color0, colorLocation, true);
		}
	}

	public override string GetLocalizedTitle()
	{
		return Locale.Get("PROPS_TITLE", base.gameObject.name);
	}

	public override GeneratedString GetGeneratedTitle()
	{
		return new GeneratedString.Locale("PROPS_TITLE", base.gameObject.name);
	}

	/// <summary>
	/// Falls back to the object name split at capital letters when no localized title exists,
	/// instead of calling Locale.Get for a missing key.
	/// </summary>
	public override string GetUncheckedLocalizedTitle()
	{
		if (Locale.Exists("PROPS_TITLE", base.gameObject.name))
		{
			return Locale.Get("PROPS_TITLE", base.gameObject.name);
		}
		return base.gameObject.name.SplitUppercase();
	}

	public override string GetLocalizedDescription()
	{
		return Locale.Get("PROPS_DESC", base.gameObject.name);
	}

	public override string GetLocalizedDescriptionShort()
	{
		return Locale.Get("PROPS_DESC", base.gameObject.name);
	}

	/// <summary>
	/// Refreshes the terrain data of the same preview instance that RenderMesh draws, at the same
	/// position.
	/// </summary>
	public override void TerrainUpdated(TerrainArea heightArea, TerrainArea surfaceArea, TerrainArea zoneArea)
	{
		Vector3 position = new Vector3(0f, 60f, 0f);
		PropInstance.TerrainUpdated(this, 0, position, 0f);
	}

	/// <summary>
	/// Starts from a base cost of 1000 and lets the economy wrapper adjust it by reference for this
	/// prop's service, sub-service and level.
	/// </summary>
	public override int GetConstructionCost()
	{
		int cost = 1000;
		Singleton<EconomyManager>.instance.m_EconomyWrapper.OnGetConstructionCost(ref cost, m_class.m_service, m_class.m_subService, m_class.m_level);
		return cost;
	}

	public override int GetMaintenanceCost()
	{
		return 0;
	}

	/// <summary>
	/// These three getters use the item class when it is set and fall back to the base prefab's
	/// answer when it is null.
	/// </summary>
	public override ItemClass.Service GetService()
	{
		return (m_class != null) ? m_class.m_service : base.GetService();
	}

	public override ItemClass.SubService GetSubService()
	{
		return (m_class != null) ? m_class.m_subService : base.GetSubService();
	}

	public override ItemClass.Level GetClassLevel()
	{
		return (m_class != null) ? m_class.m_level : base.GetClassLevel();
	}

	/// <summary>
	/// Appends the formatted construction cost to the base tooltip.
	/// </summary>
	public override string GetLocalizedTooltip()
	{
		string localizedTooltip = base.GetLocalizedTooltip();
		localizedTooltip = TooltipHelper.Append(localizedTooltip, TooltipHelper.Format(new string[]
		{
			LocaleFormatter.Cost,
			LocaleFormatter.FormatCost(GetConstructionCost(), false)
		}));
		return localizedTooltip;
	}
}
