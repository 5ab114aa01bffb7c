/*
 * Drives an abstract info panel for a selected building with a production on/off switch, city
 * policy toggles, upkeep display, in-place rebuilding after collapse and a relocation workflow.
 * UI-side reads come straight from the BuildingManager buffers, while every change (production
 * rate, policies, rebuild) is queued with SimulationManager.AddAction so it runs on the simulation
 * side. Relocation is a handshake: OnRelocateBuilding arms the BuildingTool and subscribes to its
 * completion event, Update watches the tool each frame, and RelocateCompleted or OnHide
 * unsubscribes. The m_isRelocating flag is the shared state across those steps, and subclasses
 * must supply TempShow to reopen the panel afterwards.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.UI;
using System;
using System.Collections;
using ICities;
using UnityEngine;

public abstract class EventBuildingWorldInfoPanel : BuildingWorldInfoPanel
{
    private UIButton m_relocateButton;        
    private UIButton m_RebuildButton;
    private UILabel m_upkeep;
    private UISprite m_thumbnail;
    public Color m_policyActiveColor;
    public Color m_policyInactiveColor;


    /// <summary>
    /// Looked up lazily on first access; the Close handler is attached and the panel hidden only
    /// then, because later calls return the cached component and skip this block.
    /// </summary>
    public UIComponent movingPanel
    {
        get
        {
            if (m_movingPanel == null)
            {
                m_movingPanel = UIView.Find("MovingPanel");
                m_movingPanel.Find<UIButton>("Close").eventClick += new MouseEventHandler(OnMovingPanelCloseClicked);
                m_movingPanel.Hide();
            }
            return m_movingPanel;
        }
    }

    protected UIComponent m_movingPanel;


    /// <summary>
    /// Cached after the first successful lookup; while the lookup returns null it is retried on
    /// each access.
    /// </summary>
    protected UIComponent policiesTooltip
    {
        get
        {
            if (m_policiesTooltip == null)
            {
                m_policiesTooltip = UIView.Find("FootballPoliciesTooltip");
            }
            return m_policiesTooltip;
        }
    }

    /// <summary>
    /// True from OnRelocateBuilding until relocation ends through Update, the moving panel's Close
    /// button or RelocateCompleted; OnHide uses it to decide whether the completion handler must be
    /// removed.
    /// </summary>
    protected bool m_isRelocating;
    private UIComponent m_policiesTooltip;


    /// <summary>
    /// A building counts as enabled when its production rate is non-zero; with no BuildingManager
    /// or an empty building ID the getter reports false.
    /// </summary>
    public bool isCityServiceEnabled
    {
        get
        {
            if (Singleton<BuildingManager>.exists)
            {
                ushort building = m_InstanceID.Building;
                if (building != 0)
                {
                    return Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_productionRate != 0;
                }
            }

            return false;
        }
        // The setter only queues the change, so a read straight after a write can still return the
        // old state until the simulation runs the action.
        set
        {
            if (Singleton<SimulationManager>.exists)
            {
                ushort building = m_InstanceID.Building;
                if (building != 0)
                {
                    Singleton<SimulationManager>.instance.AddAction(ToggleBuilding(building, value));
                }

            }
        }
    }

    /// <summary>
    /// Runs as a simulation action; 100 switches the building on and 0 switches it off, and the
    /// single yield lets the coroutine finish after one step.
    /// </summary>
    protected IEnumerator ToggleBuilding(ushort id, bool value)
    {
        if (Singleton<BuildingManager>.exists)
        {
            BuildingInfo info = Singleton<BuildingManager>.instance.m_buildings.m_buffer[id].Info;
            info.m_buildingAI.SetProductionRate(id, ref Singleton<BuildingManager>.instance.m_buildings.m_buffer[id], value ? (byte)100 : (byte)0);
        }
        yield return 0;
    }

    protected override void Start()
    {
        base.Start();

        m_relocateButton = Find<UIButton>("RelocateAction");
        m_RebuildButton = Find<UIButton>("RebuildButton");
        // Starts hidden; UpdateBindings shows it only for collapsed buildings.
        m_RebuildButton.isVisible = false;

        m_thumbnail = Find<UISprite>("Thumbnail");
        m_upkeep = Find<UILabel>("LabelUpkeep");
    }

    protected override void UpdateBindings()
    {
        base.UpdateBindings();

        if (Singleton<BuildingManager>.exists)
        {
            if (m_InstanceID.Type == InstanceType.Building)
            {
                ushort building = m_InstanceID.Building;
                if (building != 0)
                {
                    BuildingManager buildingManager = Singleton<BuildingManager>.instance;
                    Building buildingData = buildingManager.m_buildings.m_buffer[building];
                    BuildingInfo info = buildingManager.m_buildings.m_buffer[building].Info;
                    BuildingAI buildingAI = info.m_buildingAI;

                    // A collapsed building swaps the relocate button for the rebuild button. The
                    // tooltip shows either the disaster-service message or the cost, and the
                    // button appears only when the NaturalDisasters expansion is supported.
                    if ((buildingData.m_flags & Building.Flags.Collapsed) != Building.Flags.None)
                    {
                        m_RebuildButton.tooltip = this.IsDisasterServiceRequired() ? Locale.Get("CITYSERVICE_TOOLTIP_DISASTERSERVICEREQUIRED") : LocaleFormatter.FormatCost(buildingAI.GetRelocationCost(), false);
                        m_RebuildButton.isVisible = LoadingManager.instance.SupportsExpansion(Expansion.NaturalDisasters);
                        m_RebuildButton.isEnabled = this.CanRebuild();
                        m_relocateButton.isVisible = false;
                    }
                    else
                    {
                        m_RebuildButton.isVisible = false;
                        m_relocateButton.isVisible = true;
                    }

                    // Upkeep is the building AI's maintenance resource rate, refreshed on every
                    // binding update.
                    m_upkeep.text = LocaleFormatter.FormatUpkeep(buildingAI.GetResourceRate(building, ref buildingManager.m_buildings.m_buffer[building], EconomyManager.Resource.Maintenance), false);
                }
            }
        }
    }

    protected override void OnSetTarget()
    {
        base.OnSetTarget();

        ushort building = m_InstanceID.Building;
        BuildingManager buildingManager = Singleton<BuildingManager>.instance;
        // The thumbnail reuses the prefab's info-tooltip atlas and sprite.
        BuildingInfo info = buildingManager.m_buildings.m_buffer[building].Info;

        m_thumbnail.atlas = info.m_InfoTooltipAtlas;
        m_thumbnail.spriteName = info.m_InfoTooltipThumbnail;
    }

    /// <summary>
    /// Polled each frame while relocating. It shows the moving panel once the tool is relocating a
    /// valid target, and it ends relocation when the target is gone or a present tool has stopped
    /// relocating. When no BuildingTool is current and the target is still valid, neither branch
    /// runs.
    /// </summary>
    protected virtual void Update()
    {
        if (m_isRelocating)
        {
            BuildingTool tool = ToolsModifierControl.GetCurrentTool<BuildingTool>();
            if (tool != null && this.IsValidTarget() && tool.m_relocate != 0 && !movingPanel.isVisible)
            {
                movingPanel.Show();
            }
            else if (!this.IsValidTarget() || tool != null && tool.m_relocate == 0)
            {
                ToolsModifierControl.mainToolbar.ResetLastTool();
                movingPanel.Hide();
                m_isRelocating = false;
            }
        }
    }

    /// <summary>
    /// The current state is read here, but the opposite change is queued for the simulation, so two
    /// quick calls can both see the old state and queue the same change.
    /// </summary>
    protected void TogglePolicy(DistrictPolicies.Policies policy)
    {
        if (Singleton<DistrictManager>.instance.IsCityPolicySet(policy))
        {
            Singleton<SimulationManager>.instance.AddAction(() => Singleton<DistrictManager>.instance.UnsetCityPolicy(policy));
        }
        else
        {
            Singleton<SimulationManager>.instance.AddAction(() => Singleton<DistrictManager>.instance.SetCityPolicy(policy));
        }
    }

    /// <summary>
    /// Uses one colour for every button state so hover, focus or press don't change how the button
    /// looks.
    /// </summary>
    protected void ColorButton(UIButton b, Color c)
    {
        b.color = c;
        b.focusedColor = c;
        b.hoveredColor = c;
        b.pressedColor = c;
    }

    /// <summary>
    /// Amounts are in cents. For example, 123456 becomes 1234.56 before formatting with the
    /// no-cents format.
    /// </summary>
    protected string FormatMoney(int money)
    {
        return ((double)money / 100.00).ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);
    }
    protected string FormatMoney(ulong money)
    {
        return ((double)money / 100.00).ToString(Settings.moneyFormatNoCents, LocaleManager.cultureInfo);
    }

    /// <summary>
    /// Rebuilding needs m_levelUpProgress at 255, which is the opposite of
    /// IsDisasterServiceRequired. The treasury must also cover the full relocation cost:
    /// PeekResource has to return the whole amount, so a cost of 5000 with only 3000 available
    /// fails.
    /// </summary>
    public bool CanRebuild()
    {
        ushort building = m_InstanceID.Building;
        if (building != 0)
        {
            if (Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_levelUpProgress == 255)
            {
                
                BuildingInfo info = Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].Info;
                if (info != null)
                {
                    int relocationCost = info.m_buildingAI.GetRelocationCost();
                    if (Singleton<EconomyManager>.instance.PeekResource(EconomyManager.Resource.Construction, relocationCost) == relocationCost)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void OnRebuildClicked()
    {
        ushort buildingID = m_InstanceID.Building;
        if (buildingID != 0)
        {
            // The collapsed check is repeated inside the queued action because the building can
            // change between the click and the simulation running it.
            Singleton<SimulationManager>.instance.AddAction(() =>
            {
                BuildingManager buildingManager = Singleton<BuildingManager>.instance;
                BuildingInfo info = buildingManager.m_buildings.m_buffer[buildingID].Info;

                if (info != null && (buildingManager.m_buildings.m_buffer[buildingID].m_flags & Building.Flags.Collapsed) != Building.Flags.None)
                {
                    // Pay construction cost.
                    int relocationCost = info.m_buildingAI.GetRelocationCost();
                    // The cost is charged with the same GetRelocationCost value that CanRebuild
                    // checked.
                    Singleton<EconomyManager>.instance.FetchResource(EconomyManager.Resource.Construction, relocationCost, info.m_class);

                    // Rebuild building.
                    Vector3 position = buildingManager.m_buildings.m_buffer[buildingID].m_position;
                    float angle = buildingManager.m_buildings.m_buffer[buildingID].m_angle;
                    // Passing the existing ID makes RebuildBuilding relocate the building onto its
                    // own position and angle instead of creating a new one.
                    this.RebuildBuilding(info, position, angle, buildingID, info.m_fixedHeight);

                    // Sub buildings.
                    if (info.m_subBuildings != null && info.m_subBuildings.Length != 0)
                    {
                        Matrix4x4 matrix = new Matrix4x4();
                        // The stored angle is in radians and AngleAxis takes degrees, hence the
                        // 57.29578 factor. Rotating about Vector3.down together with the
                        // translation turns the sub-building offsets into world positions.
                        matrix.SetTRS(position, Quaternion.AngleAxis(angle * 57.29578f, Vector3.down), Vector3.one);

                        for (int i = 0; i < info.m_subBuildings.Length; i++)
                        {
                            BuildingInfo subInfo = info.m_subBuildings[i].m_buildingInfo;
                            Vector3 subPosition = matrix.MultiplyPoint(info.m_subBuildings[i].m_position);
                            // Sub-building angles are stored in degrees and converted to radians
                            // before the main angle is added. For example, 90 becomes about 1.5708
                            // plus the parent's angle.
                            float subAngle = info.m_subBuildings[i].m_angle * 0.017453292f + angle;
                            bool fixedHeight = info.m_subBuildings[i].m_fixedHeight;
                            // Passing 0 makes RebuildBuilding create a new building.
                            ushort subBuildingID = this.RebuildBuilding(subInfo, subPosition, subAngle, 0, fixedHeight);
                            // Each new sub-building is linked as the child of the previous link,
                            // and buildingID then moves to it, so the subs form a chain from the
                            // main building. If a creation fails it returns 0 and is skipped, and
                            // the next sub attaches to the last successful one.
                            if (buildingID != 0 && subBuildingID != 0)
                            {
                                buildingManager.m_buildings.m_buffer[buildingID].m_subBuilding = subBuildingID;
                                buildingManager.m_buildings.m_buffer[subBuildingID].m_parentBuilding = buildingID;
                                buildingManager.m_buildings.m_buffer[subBuildingID].m_flags |= Building.Flags.Untouchable;
                                buildingID = subBuildingID;
                            }
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Returns the relocated or newly created ID, or 0 if creation failed. Only a successful
    /// rebuild updates the guide and coverage and plays the placement effect.
    /// </summary>
    private ushort RebuildBuilding(BuildingInfo info, Vector3 position, float angle, ushort buildingID, bool fixedHeight)
    {
        ushort rebuiltID = 0;
        bool success = false;
        if (buildingID != 0)
        {
            Singleton<BuildingManager>.instance.RelocateBuilding(buildingID, position, angle);
            rebuiltID = buildingID;
            success = true;
        }
        else if (Singleton<BuildingManager>.instance.CreateBuilding(out rebuiltID, ref Singleton<SimulationManager>.instance.m_randomizer, info, position, angle, 0, Singleton<SimulationManager>.instance.m_currentBuildIndex))
        {
            if (fixedHeight)
            {
                Singleton<BuildingManager>.instance.m_buildings.m_buffer[rebuiltID].m_flags |= Building.Flags.FixedHeight;
            }
            // Advances the build index after each created building so the next creation gets a new
            // index.
            Singleton<SimulationManager>.instance.m_currentBuildIndex += 1u;
            success = true;
        }

        if (success)
        {
            int serviceIndex = ItemClass.GetPublicServiceIndex(info.m_class.m_service);
            // An index of -1 means the service is not a public service, so the guide and coverage
            // updates are skipped.
            if (serviceIndex != -1)
            {
                // Re-evaluate guide.
                Singleton<GuideManager>.instance.m_serviceNotUsed[serviceIndex].Disable();
                Singleton<GuideManager>.instance.m_serviceNeeded[serviceIndex].Deactivate();

                Singleton<CoverageManager>.instance.CoverageUpdated(info.m_class.m_service, info.m_class.m_subService, info.m_class.m_level);
            }
            BuildingTool.DispatchPlacementEffect(info, 0, position, angle, info.m_cellWidth, info.m_cellLength, false, false);
        }

        return rebuiltID;
    }

    /// <summary>
    /// True while the collapsed building's m_levelUpProgress has not reached 255; UpdateBindings
    /// uses it to pick the rebuild tooltip text.
    /// </summary>
    private bool IsDisasterServiceRequired()
    {
        ushort building = m_InstanceID.Building;
        if (building != 0)
        {
            return Singleton<BuildingManager>.instance.m_buildings.m_buffer[building].m_levelUpProgress != 255;
        }
        return false;
    }


    /// <summary>
    /// Cancelling from the moving panel clears the flag and tells the BuildingTool to stop
    /// relocating.
    /// </summary>
    protected void OnMovingPanelCloseClicked(UIComponent comp, UIMouseEventParameter p)
    {
        m_isRelocating = false;
        ToolsModifierControl.GetTool<BuildingTool>().CancelRelocate();
    }

    /// <summary>
    /// Subscribes to the tool's completion event before switching to the tool, sets the building
    /// tool to move this building with no prefab, and keeps the panel alive while it is faded out.
    /// </summary>
    public void OnRelocateBuilding()
    {
        if (ToolsModifierControl.GetTool<BuildingTool>() != null)
        {
            ToolsModifierControl.GetTool<BuildingTool>().m_relocateCompleted += new BuildingTool.RelocateCompleted(this.RelocateCompleted);
        }

        ToolsModifierControl.keepThisWorldInfoPanel = true;

        BuildingTool tool = ToolsModifierControl.SetTool<BuildingTool>();
        tool.m_prefab = null;
        tool.m_relocate = m_InstanceID.Building;

        m_isRelocating = true;

        TempHide();
    }

    protected void TempHide()
    {
        ToolsModifierControl.cameraController.ClearTarget();
        // Fades the panel from opacity 1 to 0 over 0.33 seconds, then hides the library panel
        // registered under this concrete type's name.
        ValueAnimator.Animate("Relocating", (val) => component.opacity = val, new AnimatedFloat(1f, 0f, 0.33f), () => UIView.library.Hide(GetType().Name));
        movingPanel.Find<UILabel>("MovingLabel").text = LocaleFormatter.FormatGeneric("BUILDING_MOVING", buildingName);
        movingPanel.Show();
    }

    /// <summary>
    /// Always unsubscribes first, so each OnRelocateBuilding subscription is removed once.
    /// </summary>
    protected void RelocateCompleted(InstanceID newID)
    {
        if (ToolsModifierControl.GetTool<BuildingTool>() != null)
        {
            ToolsModifierControl.GetTool<BuildingTool>().m_relocateCompleted -= new BuildingTool.RelocateCompleted(this.RelocateCompleted);
        }

        m_isRelocating = false;

        if (!newID.IsEmpty)
        {
            // An empty ID keeps the old target.
            m_InstanceID = newID;
        }

        if (IsValidTarget())
        {
            var tool = ToolsModifierControl.GetTool<BuildingTool>();
            // The panel is reopened only if the building tool is still the active tool.
            if (tool == ToolsModifierControl.GetCurrentTool<BuildingTool>())
            {
                ToolsModifierControl.SetTool<DefaultTool>();

                Vector3 position;
                Quaternion rotation;
                Vector3 size;
                if (InstanceManager.GetPosition(m_InstanceID, out position, out rotation, out size))
                {
                    // Raises the anchor by 80% of the building's height. For example, a height of
                    // 20 adds 16.
                    position.y += size.y * 0.8f;
                }

                TempShow(position, m_InstanceID);
            }
        }
        else
        {
            movingPanel.Hide();
            var tool = ToolsModifierControl.GetTool<BuildingTool>();
            if (tool == ToolsModifierControl.GetCurrentTool<BuildingTool>())
            {
                ToolsModifierControl.SetTool<DefaultTool>();
            }
            this.Hide();
        }
    }

    /// <summary>
    /// The completion handler is removed only while relocating, because that is the only time it is
    /// subscribed.
    /// </summary>
    protected override void OnHide()
    {
        if (m_isRelocating && ToolsModifierControl.GetTool<BuildingTool>() != null)
        {
            ToolsModifierControl.GetTool<BuildingTool>().m_relocateCompleted -= new BuildingTool.RelocateCompleted(this.RelocateCompleted);
        }
        movingPanel.Hide();
    }

    public abstract void TempShow(Vector3 worldPosition, InstanceID instanceID);
}
