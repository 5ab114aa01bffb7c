/*
 * Holds disaster assets and a per-disaster settings table that is registered with DisasterManager
 * while the game is running. On Awake in play mode it queues a loading step that first overwrites
 * entries in the table with the map theme's settings and then hands itself to the manager.
 * OnDestroy deregisters it, and in edit mode neither step runs.
 */
using System.Collections;
using System.Collections.Generic;

using ColossalFramework;
using UnityEngine;

[ExecuteInEditMode]
public class DisasterProperties : MonoBehaviour
{
    [System.Serializable]
    public struct DisasterSettings
    {
        public string m_disasterName;
        public int m_randomProbability;
    }

    public Material m_markerMaterial;
    public EffectInfo m_mediumExplosion;
    public ManualMilestone m_safeDestructionMilestone;
    public Texture2D m_targetTexture;
    public AudioClip m_targetAcceptSound;
    public DisasterSettings[] m_disasterSettings;

    protected virtual void Awake()
    {
        if (Application.isPlaying) {
            // Queued rather than run directly so the map theme overrides are applied inside the
            // loading sequence, before the manager reads the table.
            LoadingManager.instance.QueueLoadingAction(InitializeProperties());
        }
    }

    IEnumerator InitializeProperties()
    {
        Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("DisasterProperties");
        this.OverrideFromMapTheme();
        Singleton<DisasterManager>.instance.InitializeProperties(this);
        Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
        yield return 0;
    }

    protected virtual void OnDestroy()
    {
        if (Application.isPlaying) {
            Singleton<LoadingManager>.instance.m_loadingProfilerMain.BeginLoading("DisasterProperties");
            Singleton<DisasterManager>.instance.DestroyProperties(this);
            Singleton<LoadingManager>.instance.m_loadingProfilerMain.EndLoading();
        }
    }

    private void OverrideFromMapTheme()
    {
        var mapThemeMetaData = Singleton<SimulationManager>.instance.m_metaData.m_MapThemeMetaData;
        if (mapThemeMetaData != null) {
            var newSettings = mapThemeMetaData.disasterSettings;
            if (newSettings != null) {
                foreach (DisasterSettings disasterSettings in newSettings) {
                    ApplySettings(disasterSettings);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the first entry whose name matches; a theme entry with no matching name is ignored,
    /// so themes cannot add new disasters.
    /// </summary>
    private void ApplySettings(DisasterSettings s)
    {
        var name = s.m_disasterName;

        for (var i = 0; i < m_disasterSettings.Length; ++i) {
            if (m_disasterSettings[i].m_disasterName == name) {
                m_disasterSettings[i] = s;
                break;
            }
        }
    }
}
