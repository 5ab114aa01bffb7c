/*
 * Base for a toolbar panel whose child buttons each pick one info view, tracking a single selected
 * index where -1 means none. Subclasses rebuild the button list in RefreshPanel by calling
 * CleanPanel and then SpawnButtonEntry for each entry, which reuses existing children in order and
 * creates new ones from a template only when needed. Clicks go through OnClick to OnButtonClicked
 * and SelectByIndex, which keep button focus states and the advisor panel in step with the
 * selection. RefreshPanel runs on Awake, on level load, on milestone updates and on locale
 * changes. Hiding the panel clears the info mode and the selection.
 */
using ColossalFramework;
using ColossalFramework.UI;
using ColossalFramework.Globalization;
using UnityEngine;

public abstract class InfoViewsPanel : ToolsModifierControl
{
    private static readonly string kInfoViewButtonTemplate = "InfoViewButtonTemplate";

    public UITextureAtlas m_Atlas;
    public UIComponent m_ChildContainer;
    public UIComponent m_ParentButton;

    /// <summary>
    /// -1 means no button is selected; any other value is a child position in m_ChildContainer.
    /// </summary>
    protected int m_SelectedIndex = -1;
    /// <summary>
    /// Position of the next child that SpawnButtonEntry will fill; CleanPanel resets it to 0.
    /// </summary>
    private int m_ObjectIndex;
    private UIComponent m_AdvisorFocus;

    protected InfoViewsPanel() { }

    public bool isVisible
    {
        get
        {
            return base.component.isVisible;
        }
    }

    public int selectedIndex
    {
        get
        {
            return m_SelectedIndex;
        }
        set
        {
            // Only a changed value reaches SelectByIndex, so setting the current index does not
            // refresh the advisor.
            if (value != m_SelectedIndex)
            {
                SelectByIndex(value, true);
            }
        }
    }

    protected virtual void ShowSelectedIndex()
    {
        // Update calls this every frame to put the selected button back into the Focused state,
        // which other input such as OnMouseUp's unfocus can reset.
        if (selectedIndex >= 0 && selectedIndex <= m_ChildContainer.childCount - 1)
        {
            UIButton btn = m_ChildContainer.components[selectedIndex] as UIButton;
            if (btn != null)
            {
                btn.state = UIButton.ButtonState.Focused;
            }
        }
    }

    protected void SelectByIndex(int value, bool focusAdvisor)
    {
        // Clamps the value into [-1, childCount - 1]: with 5 children, 9 becomes 4 and -3 becomes
        // -1. The advisor is updated before the equality check, so it refreshes even when the
        // index doesn't change.
        value = Mathf.Max(Mathf.Min(value, m_ChildContainer.childCount - 1), -1);
        if (focusAdvisor)
        {
            SetAdvisorFocus(value);
        }

        if (value == m_SelectedIndex)
        {
            return;
        }
        m_SelectedIndex = value;

        // Every button child is set to Normal except the one at the selected position; children
        // that aren't buttons are skipped.
        for (int i = 0; i < m_ChildContainer.childCount; i++)
        {
            UIButton childBtn = m_ChildContainer.components[i] as UIButton;
            if (childBtn == null)
            {
                continue;
            }

            if (i == value)
            {
                childBtn.state = UIButton.ButtonState.Focused;
            }
            else
            {
                childBtn.state = UIButton.ButtonState.Normal;
            }
        }
    }

    protected void OnMouseUp(UIComponent comp, UIMouseEventParameter p)
    {
        // Only direct children of the container are unfocused; the selected button regains Focused
        // on the next Update through ShowSelectedIndex.
        if (m_ChildContainer.components.Contains(p.source))
        {
            p.source.Unfocus();
        }
    }

    private void SetAdvisorFocus(int idx)
    {
        if (idx >= 0 && idx < m_ChildContainer.childCount)
        {
            m_AdvisorFocus = m_ChildContainer.components[idx];
        }
        else
        {
            m_AdvisorFocus = null;
        }
        UpdateAdvisor();
    }

    private void UpdateAdvisor()
    {
        if (advisorPanel != null)
        {
            if (m_AdvisorFocus != null)
            {
                string panelName = "InfoView" + this.m_AdvisorFocus.name;
                // Default icon, replaced by the button's normal foreground sprite when the focused
                // child is a button.
                string iconSpriteName = "ToolbarIconZoomOutCity";
                string descriptionSpriteName = TutorialAdvisorPanel.GetSpriteName(panelName);
                if (m_AdvisorFocus is UIButton)
                {
                    iconSpriteName = (m_AdvisorFocus as UIButton).normalFgSprite;
                }

                // A saved flag for each view, defaulting to true, makes the advisor pop up with
                // Show only the first time that view is focused. The flag is then stored as false,
                // and later focuses only Refresh the advisor content.
                SavedBool newInfoInfoView = new SavedBool(panelName, Settings.userGameState, true);
                if (newInfoInfoView)
                {
                    advisorPanel.Show(panelName, iconSpriteName, descriptionSpriteName, 0f, false, true);
                    newInfoInfoView.value = false;
                }
                else
                {
                    advisorPanel.Refresh(panelName, iconSpriteName, descriptionSpriteName);
                }
            }
            else
            {
                advisorPanel.Refresh(null);
            }
        }
    }

    protected void OnEnable()
    {
        // These subscriptions are mirrored in OnDisable, so a disabled panel receives none of
        // these refresh callbacks. The milestone handler is attached only if UnlockManager exists
        // when the panel is enabled.
        Singleton<LoadingManager>.instance.m_levelLoaded += this.OnLevelLoaded;

        if (Singleton<UnlockManager>.exists)
        {
            Singleton<UnlockManager>.instance.m_milestonesUpdated += this.RefreshPanel;
        }

        LocaleManager.eventLocaleChanged += this.RefreshPanel;
    }

    protected void OnDisable()
    {
        Singleton<LoadingManager>.instance.m_levelLoaded -= this.OnLevelLoaded;

        if (Singleton<UnlockManager>.exists)
        {
            Singleton<UnlockManager>.instance.m_milestonesUpdated -= this.RefreshPanel;
        }

        LocaleManager.eventLocaleChanged -= this.RefreshPanel;
    }

    private void OnLevelLoaded(SimulationManager.UpdateMode mode)
    {
        RefreshPanel();
    }

    public void CleanPanel()
    {
        this.m_ObjectIndex = 0;
    }

    public virtual void RefreshPanel()
    {
        CleanPanel();
    }

    protected UIButton SpawnButtonEntry(string name, string spriteBase, string localeID, int index, bool enabled)
    {
        UIButton btn;
        // Existing children are reused in spawn order. A new button is created from the template
        // only when the container has no child at m_ObjectIndex.
        if (this.m_ChildContainer.childCount > this.m_ObjectIndex)
        {
            btn = this.m_ChildContainer.components[this.m_ObjectIndex] as UIButton;
        }
        else
        {
            GameObject go = UITemplateManager.GetAsGameObject(kInfoViewButtonTemplate);
            btn = this.m_ChildContainer.AttachUIComponent(go) as UIButton;
        }

        // tutorial UI tag handling
        TutorialUITag tag = btn.gameObject.GetComponent<TutorialUITag>();
        if (tag == null)
        {
            tag = btn.gameObject.AddComponent<TutorialUITag>();
        }
        tag.tutorialTag = "Info" + name;
        tag.m_ParentOverride = this.m_ParentButton;

        btn.pivot = UIPivotPoint.TopCenter;
        btn.atlas = this.m_Atlas;
        btn.text = string.Empty;
        btn.playAudioEvents = true;
        btn.name = name;
        btn.tooltipAnchor = UITooltipAnchor.Anchored;
        btn.tabStrip = true;
        btn.horizontalAlignment = UIHorizontalAlignment.Center;
        btn.verticalAlignment = UIVerticalAlignment.Middle;
        // zOrder doubles as the button's index: OnClick reads it back as the selection, so index
        // must match the entry's position.
        btn.zOrder = index;
        btn.isEnabled = enabled;
        // Sprite names are spriteBase + name plus a state suffix. For spriteBase "InfoIcon" and
        // name "Traffic", the focused sprite is "InfoIconTrafficFocused".
        string spriteName = spriteBase + name;
        btn.normalFgSprite = spriteName;
        btn.focusedFgSprite = spriteName + "Focused";
        btn.hoveredFgSprite = spriteName + "Hovered";
        btn.pressedFgSprite = spriteName + "Pressed";
        btn.disabledFgSprite = spriteName + "Disabled";
        btn.tooltip = Locale.Get(localeID, name);
        btn.group = this.component;
        this.m_ObjectIndex++;
        return btn;
    }

    protected virtual void OnVisibilityChanged(UIComponent comp, bool visible)
    {
        if (!visible)
        {
            // If the panel hides while the policies panel is visible, the info mode and the
            // selection stay as they are. Otherwise the info mode is reset to None and the
            // selection is cleared.
            if (!(policiesPanel != null) || !policiesPanel.isVisible)
            {
                if (Singleton<InfoManager>.exists)
                {
                    Singleton<InfoManager>.instance.SetCurrentMode(InfoManager.InfoMode.None, InfoManager.SubInfoMode.Default);
                }
                selectedIndex = -1;
            }
        }
    }

    protected virtual void OnClick(UIComponent comp, UIMouseEventParameter p)
    {
        UIButton btn = p.source as UIButton;
        if (btn != null && btn.parent == this.m_ChildContainer)
        {
            int idx = btn.zOrder;
            // Clicking the already-selected button toggles it off and passes -1 on.
            // OnButtonClicked runs before SelectByIndex, so an override still sees the old
            // selectedIndex.
            if (idx == selectedIndex)
            {
                idx = -1;
                btn.Unfocus();
            }
            OnButtonClicked(idx);
            SelectByIndex(idx, true);
        }
    }

    /// <summary>
    /// Hook for subclasses; index is -1 when the click deselected the current button.
    /// </summary>
    protected virtual void OnButtonClicked(int index)
    {
    }

    private void Update()
    {
        ShowSelectedIndex();
    }

    private void Awake()
    {
        RefreshPanel();
    }
}
