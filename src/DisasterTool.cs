/*
 * Interactive tool that places a disaster at the mouse target, in either the scenario editor or
 * the running game. Input handlers queue coroutines through SimulationManager.AddAction, and
 * SimulationStep raycasts along the ray stored by OnToolLateUpdate to fill the mouse position,
 * angle, intensity and placement errors. OnToolLateUpdate copies those results into the cached
 * fields that rendering uses. After a placement in game mode, a one-second accept timer freezes
 * targeting, blocks new placements and drives a flashing overlay.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using ColossalFramework.Math;
using ColossalFramework.Threading;
using System.Collections;
using UnityEngine;

public class DisasterTool : ToolBase
{
    public DisasterInfo m_prefab;
    /// <summary>
    /// Copied into m_mouseIntensity each step and stored as a byte on the created disaster.
    /// </summary>
    public int m_intensity = 55;
    /// <summary>
    /// Editor rotation in degrees, changed by right-drag and right-click; converted to radians in
    /// SimulationStep.
    /// </summary>
    public float m_angle;
    public CursorInfo m_buildCursor;

    private Vector3 m_mousePosition;
    private float m_mouseAngle;
    private int m_mouseIntensity;
    private Ray m_mouseRay;
    private float m_mouseRayLength;
    [System.NonSerialized]
    private ToolErrors m_placementErrors;
    private Vector3 m_cachedPosition;
    private float m_cachedAngle;
    /// <summary>
    /// Set while the mouse is dragged with the right button held, so releasing the button after a
    /// drag does not also snap the angle.
    /// </summary>
    private bool m_angleChanged;
    private bool m_mouseRayValid;
    /// <summary>
    /// Seconds left of the post-placement flash; nonzero blocks both SimulationStep and
    /// CreateDisaster.
    /// </summary>
    private float m_targetAcceptTimer;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// A left click queues creation; a right click that is released without dragging queues a
    /// 45-degree snap.
    /// </summary>
    protected override void OnToolGUI(Event e)
    {
        if (m_toolController.IsInsideUI) {
            return;
        }
        if (e.type == EventType.MouseDown) {
            if (e.button == 0) {
                SimulationManager.instance.AddAction(CreateDisaster());
            }
            else if (e.button == 1) {
                m_angleChanged = false;
            }
        }
        else if (e.type == EventType.MouseUp && e.button == 1 && !m_angleChanged) {
            SimulationManager.instance.AddAction(ToggleAngle());
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        ToolCursor = m_buildCursor;
        m_toolController.ClearColliding();
        // Pending hides the marker and overlay until the first SimulationStep has produced a real
        // result.
        m_placementErrors = ToolErrors.Pending;
        m_targetAcceptTimer = 0f;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ToolCursor = null;
        m_placementErrors = ToolErrors.Pending;
        m_mouseRayValid = false;
        m_targetAcceptTimer = 0f;
    }

    public override void RenderGeometry(RenderManager.CameraInfo cameraInfo)
    {
        DisasterInfo info = m_prefab;
        // The 3D marker mesh is drawn only in the scenario editor; game mode shows just the
        // overlay.
        if ((m_toolController.m_mode & ItemClass.Availability.ScenarioEditor) != ItemClass.Availability.None &&
            info != null && m_placementErrors != ToolErrors.Pending && m_placementErrors != ToolErrors.RaycastFailed &&
            !m_toolController.IsInsideUI && Cursor.visible) {
            DrawMarker(info, m_cachedPosition, m_cachedAngle);
        }
        base.RenderGeometry(cameraInfo);
    }

    public override void RenderOverlay(RenderManager.CameraInfo cameraInfo)
    {
        DisasterInfo info = m_prefab;
        if ((info != null && m_placementErrors != ToolErrors.Pending && m_placementErrors != ToolErrors.RaycastFailed &&
             !m_toolController.IsInsideUI && Cursor.visible) || m_targetAcceptTimer != 0f) {

            var color = GetToolColor(false, m_placementErrors != ToolErrors.None);
            m_toolController.RenderColliding(cameraInfo, color, color, color, color, 0, 0);

            if ((m_toolController.m_mode & ItemClass.Availability.Game) != ItemClass.Availability.None) {
                // Alpha swings between 0 and 0.5 with a period of 1/3 second, so the one-second
                // timer gives three pulses; at timer 0 it stays at 0.5.
                var alpha = Mathf.Cos(m_targetAcceptTimer * (Mathf.PI * 6f)) * 0.25f + 0.25f;
                color = new Color(1f, 1f, 1f, alpha);
            }

            RenderOverlay(cameraInfo, info, m_cachedPosition, m_cachedAngle, color);
        }
        base.RenderOverlay(cameraInfo);
    }

    /// <summary>
    /// In the editor, draws a circle of radius 100 around the target; in game mode, draws the
    /// target texture on a 400 by 400 quad centered on it, spanning heights -10 to 1034.
    /// </summary>
    public static void RenderOverlay(RenderManager.CameraInfo cameraInfo, DisasterInfo info, Vector3 position, float angle, Color color)
    {
        if (info == null) {
            return;
        }

        ToolManager.instance.m_drawCallData.m_overlayCalls++;

        if ((ToolManager.instance.m_properties.m_mode & ItemClass.Availability.ScenarioEditor) != ItemClass.Availability.None) {
            Singleton<RenderManager>.instance.OverlayEffect.DrawCircle(cameraInfo, color, position, 100f, position.y - 100f, position.y + 100f, false, true);
        }
        else if ((ToolManager.instance.m_properties.m_mode & ItemClass.Availability.Game) != ItemClass.Availability.None) {
            DisasterProperties properties = Singleton<DisasterManager>.instance.m_properties;
            if (properties != null && properties.m_targetTexture != null) {
                Quad3 quad;
                quad.a = new Vector3(position.x - 200f, 0f, position.z - 200f);
                quad.b = new Vector3(position.x + 200f, 0f, position.z - 200f);
                quad.c = new Vector3(position.x + 200f, 0f, position.z + 200f);
                quad.d = new Vector3(position.x - 200f, 0f, position.z + 200f);
                Singleton<RenderManager>.instance.OverlayEffect.DrawQuad(cameraInfo, properties.m_targetTexture, color, quad, -10f, 1034f, false, true);
            }
        }
    }

    public static void CheckOverlayAlpha(DisasterInfo info, ref float alpha)
    {
        if (info == null) {
            return;
        }

        var radius = 50f;

        // With the fixed radius 50, the cap is 2/sqrt(50), about 0.28, so a larger incoming alpha
        // is lowered to that.
        alpha = Mathf.Min(alpha, 2f / Mathf.Max(1f, Mathf.Sqrt(radius)));
    }

    public static void DrawMarker(DisasterInfo info, Vector3 pos, float angle)
    {
        DisasterManager disasterManager = Singleton<DisasterManager>.instance;
        if (disasterManager.m_properties == null) {
            return;
        }

        // The manager's shared material block is cleared first so no properties from an earlier
        // draw carry over.
        disasterManager.m_materialBlock.Clear();
        disasterManager.m_materialBlock.SetColor(disasterManager.ID_Color, info.m_markerColor);

        // The angle arrives in radians; rotating about Vector3.down makes positive angles turn the
        // opposite way to a rotation about up.
        var rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.down);

        Mesh markerMesh = info.m_markerMesh;

        Singleton<ToolManager>.instance.m_drawCallData.m_defaultCalls++;

        Graphics.DrawMesh(markerMesh,
                          pos,
                          rotation,
                          disasterManager.m_properties.m_markerMaterial,
                          0,
                          null,
                          0,
                          disasterManager.m_materialBlock,
                          false,
                          false);
    }

    protected override void OnToolUpdate()
    {
        DisasterInfo info = m_prefab;
        if (info == null) {
            return;
        }

        if (!m_toolController.IsInsideUI && Cursor.visible) {
            ShowToolInfo(true, null, m_cachedPosition);
        }
        else {
            ShowToolInfo(false, null, m_cachedPosition);
        }

        // Horizontal mouse motion while the right button is held rotates by 10 degrees per axis
        // unit and marks the gesture as a drag.
        if (Input.GetKey(KeyCode.Mouse1)) {
            float deltaX = Input.GetAxis("Mouse X");
            if (deltaX != 0f) {
                m_angleChanged = true;
                SimulationManager.instance.AddAction(DeltaAngle(deltaX * 10f));
            }
        }
    }

    protected override void OnToolLateUpdate()
    {
        if (m_prefab == null) {
            return;
        }

        var mousePos = Input.mousePosition;
        // The ray and validity are captured here so SimulationStep can raycast from stored fields
        // instead of reading the camera and mouse itself.
        m_mouseRay = Camera.main.ScreenPointToRay(mousePos);
        m_mouseRayLength = Camera.main.farClipPlane;
        m_mouseRayValid = !m_toolController.IsInsideUI && Cursor.visible;
        // Rendering reads only these cached copies of the simulation results.
        m_cachedPosition = m_mousePosition;
        m_cachedAngle = m_mouseAngle;

        if (m_targetAcceptTimer != 0f) {
            m_targetAcceptTimer = Mathf.Max(0f, m_targetAcceptTimer - Time.deltaTime);
        }

        OverrideInfoMode = false;
    }

    /// <summary>
    /// For Cooldown, fills the message with a percentage of elapsed cooldown, capped at 99; for
    /// example, 250 frames elapsed of a 1000-frame cooldown gives 25. Other errors use the base
    /// text.
    /// </summary>
    protected override string GetErrorString(ToolErrors e)
    {
        if (e == ToolErrors.Cooldown) {
            DisasterInfo disaster = m_prefab;
            int progress = 0;

            if (disaster != null) {
                uint now = SimulationManager.instance.m_currentFrameIndex;
                uint lastFrame = disaster.m_lastSpawnFrame;
                if (lastFrame == 0) {
                    // cooldown is off, should not normally enter here
                    progress = 99;
                }
                else if (lastFrame >= now) {
                    // this should not normally happen, fix error state
                    progress = 0;
                }
                else {
                    uint diff = (now - lastFrame);
                    if (diff >= disaster.m_cooldownFrames) {
                        // not normal, fix error state
                        progress = 99;
                    }
                    else {
                        progress = Mathf.Min(99, (int)(diff * 100) / (int)disaster.m_cooldownFrames);
                    }
                }
            }

            return StringUtils.SafeFormat(Locale.Get("TOOL_ERROR", e.ToString()), new object[] {
                progress,
                100
            });
        }
        else {
            return base.GetErrorString(e);
        }
    }

    IEnumerator CreateDisaster()
    {
        var info = m_prefab;
        // Rechecked here because the action runs later than the click, and the errors or timer may
        // have changed.
        if ((object)info != null && m_placementErrors == ToolErrors.None && m_targetAcceptTimer == 0f) {
            ushort disaster;
            DisasterManager disasterManager = Singleton<DisasterManager>.instance;
            if (disasterManager.CreateDisaster(out disaster, info)) {
                Vector3 position = m_mousePosition;
                if ((m_toolController.m_mode & ItemClass.Availability.Game) != ItemClass.Availability.None) {
                    // Game placements may be moved by the disaster's AI, while the editor keeps
                    // the raw mouse point.
                    info.m_disasterAI.ClampDisasterTarget(ref position);
                }

                disasterManager.m_disasters.m_buffer[disaster].m_targetPosition = position;
                disasterManager.m_disasters.m_buffer[disaster].m_angle = m_mouseAngle;
                disasterManager.m_disasters.m_buffer[disaster].m_flags |= DisasterData.Flags.SelfTrigger;
                disasterManager.m_disasters.m_buffer[disaster].m_intensity = (byte)m_mouseIntensity;

                if ((m_toolController.m_mode & ItemClass.Availability.ScenarioEditor) != ItemClass.Availability.None) {
                    DispatchPlacementEffect(m_mousePosition, false);

                    if (AddingDisasterPanel.instance.m_currentEffectItem != null) {
                        // Panel selection is dispatched through ThreadHelper.dispatcher instead of
                        // being called directly from the queued action.
                        ThreadHelper.dispatcher.Dispatch(() =>
                        {
                            AddingDisasterPanel.instance.SelectDisaster(disaster);
                        });
                    }
                }
                else if ((m_toolController.m_mode & ItemClass.Availability.Game) != ItemClass.Availability.None) {
                    info.m_disasterAI.StartNow(disaster, ref disasterManager.m_disasters.m_buffer[disaster]);
                    // Recording the frame starts the cooldown that SimulationStep and
                    // GetErrorString measure.
                    info.m_lastSpawnFrame = SimulationManager.instance.m_currentFrameIndex;
                    // Freezes targeting for one second and starts the overlay flash.
                    m_targetAcceptTimer = 1f;
                    DispatchTargetEffect();
                }
            }
        }
        yield return 0;
    }

    public static void DispatchPlacementEffect(Vector3 pos, bool bulldozing)
    {
        EffectInfo placementEffect;
        if (bulldozing) {
            placementEffect = PropManager.instance.m_properties.m_bulldozeEffect;
        }
        else {
            placementEffect = PropManager.instance.m_properties.m_placementEffect;
        }

        if ((object)placementEffect != null) {
            // The effect is spread over a 50-unit radius around the point.
            var spawnArea = new EffectInfo.SpawnArea(pos, Vector3.up, 50f);
            EffectManager.instance.DispatchEffect(placementEffect, spawnArea, Vector3.zero, 0f, 1f, AudioManager.instance.DefaultGroup, 0u, true);
        }
    }

    private void DispatchTargetEffect()
    {
        ThreadHelper.dispatcher.Dispatch(() =>
        {
            var props = DisasterManager.instance.m_properties;
            if (AudioManager.exists && props != null && props.m_targetAcceptSound != null) {
                AudioManager.instance.PlaySound(props.m_targetAcceptSound, 1f);
            }
        });
    }

    IEnumerator DeltaAngle(float delta)
    {
        // Not wrapped into 0..360; only ToggleAngle normalizes the value.
        m_angle += delta;
        yield return 0;
    }

    IEnumerator ToggleAngle()
    {
        // Steps to the multiple of 45 just below the current angle, then wraps into 0..360; for
        // example, 90 becomes 45, and 0 becomes -45 and then 315.
        m_angle = Mathf.Round(m_angle / 45f - 1f) * 45f;
        if (m_angle < 0f) {
            m_angle += 360f;
        }
        if (m_angle >= 360f) {
            m_angle -= 360f;
        }
        yield return 0;
    }

    public override void SimulationStep()
    {
        DisasterInfo info = m_prefab;
        if ((object)info == null || m_targetAcceptTimer != 0f) {
            return;
        }
        RaycastInput input = new RaycastInput(m_mouseRay, m_mouseRayLength);
        RaycastOutput raycastOutput;
        if (m_mouseRayValid && RayCast(input, out raycastOutput)) {
            ToolErrors toolErrors = ToolErrors.None;
            // The hit height is replaced with the smoothed terrain height including water, so the
            // target sits on the surface.
            raycastOutput.m_hitPos.y = Singleton<TerrainManager>.instance.SampleRawHeightSmoothWithWater(raycastOutput.m_hitPos, false, 0f);
            if (!Singleton<DisasterManager>.instance.CheckLimits()) {
                toolErrors |= ToolErrors.TooManyObjects;
            }
            if ((m_toolController.m_mode & ItemClass.Availability.Game) != ItemClass.Availability.None) {
                if (GameAreaManager.instance.PointOutOfArea(raycastOutput.m_hitPos, 50f)) {
                    toolErrors |= ToolErrors.OutOfArea;
                }

                // A spawn frame of 0 means no cooldown applies; a spawn frame at or after the
                // current frame is still treated as cooling down.
                if (info.m_lastSpawnFrame != 0) {
                    uint now = SimulationManager.instance.m_currentFrameIndex;
                    uint lastFrame = info.m_lastSpawnFrame;
                    if (lastFrame >= now) {
                        toolErrors |= ToolErrors.Cooldown;
                    }
                    else {
                        uint diff = (now - lastFrame);
                        if (diff < info.m_cooldownFrames) {
                            toolErrors |= ToolErrors.Cooldown;
                        }
                    }
                }

                // Game placements get a random heading, a multiple of 2π/1000 radians, rather than
                // the editor angle.
                m_mouseAngle = SimulationManager.instance.m_randomizer.Int32(1000u) * (Mathf.PI * 2f / 1000f);
            }
            else {
                m_mouseAngle = m_angle * Mathf.Deg2Rad;
            }
            m_mouseIntensity = m_intensity;
            m_mousePosition = raycastOutput.m_hitPos;
            m_placementErrors = toolErrors;
        }
        else {
            // The last good position and angle are kept, but RaycastFailed hides the marker and
            // prevents creation.
            m_placementErrors = ToolErrors.RaycastFailed;
        }
    }

    public override ToolErrors GetErrors()
    {
        return m_placementErrors;
    }
}
