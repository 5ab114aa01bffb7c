/*
 * UI helpers that shorten button and label text to fit a width, and that test whether a texture
 * has any visible pixel. EnsureStringComponentWidth dispatches to the button or label variant,
 * which can put the full text in the tooltip before trimming. IsTextureNullOrTransparent falls
 * back to HelperExtensions.MakeReadable when the source pixels can't be read directly.
 */
using System;
using ColossalFramework.UI;
using UnityEngine;

public class HelperUtils
{
    public static void EnsureStringComponentWidth(UIComponent comp, int maxWidth, string trailingCharacters, bool updateTooltip = true)
    {
        if (comp is UIButton)
        {
            UIButton button = comp as UIButton;
            if (button != null)
                EnsureButtonWidth(button, maxWidth, trailingCharacters, updateTooltip);
        }

        if (comp is UILabel)
        {
            UILabel label = comp as UILabel;
            if (label != null)
                EnsureLabelWidth(label, maxWidth, trailingCharacters, updateTooltip);
        }
    }

    private static void EnsureButtonWidth(UIButton button, int maxWidth, string trailingCharacters, bool updateTooltip = true)
    {
        if (updateTooltip)
        {
            // The tooltip is cleared first, so it holds the full text only while the original text
            // overflows.
            button.tooltip = string.Empty;
            if (button.width > maxWidth)
                button.tooltip = button.text;
        }

        string buttonText = button.text;
        // Each pass drops trailingCharacters.Length + 1 characters, trims whitespace and
        // re-appends the suffix. For example, "Industrial Area" with "..." cuts to "Industrial ",
        // trims to "Industrial" and becomes "Industrial..."; the next pass gives "Industria...".
        // The loop re-reads width after each text change.
        while (button.width > maxWidth)
        {
            buttonText = buttonText.Substring(0, buttonText.Length - (trailingCharacters.Length + 1));
            buttonText = buttonText.Trim();
            buttonText += trailingCharacters;
            button.text = buttonText;
        }
    }

    private static void EnsureLabelWidth(UILabel label, int maxWidth, string trailingCharacters, bool updateTooltip = true)
    {
        if (updateTooltip)
        {
            label.tooltip = string.Empty;
            if (label.width > maxWidth)
                label.tooltip = label.text;
        }

        string labelText = label.text;
        while (label.width > maxWidth)
        {
            labelText = labelText.Substring(0, labelText.Length - (trailingCharacters.Length + 1));
            labelText = labelText.Trim();
            labelText += trailingCharacters;
            label.text = labelText;
        }
    }

    public static bool IsTextureNullOrTransparent(Texture2D tex)
    {
        if (tex == null)
            return true;

        try
        {
            Color[] pixels = tex.GetPixels();
            return ArePixelsTransparent(pixels);
        }
        catch (UnityException)
        {
            Texture2D newTex = tex.MakeReadable();
            if (newTex == null)
                return true;

            bool result = ArePixelsTransparent(newTex.GetPixels());
            UnityEngine.Object.Destroy(newTex);
            return result;
        }
    }

    /// <summary>
    /// Returns true only if every alpha is exactly zero; an empty array counts as transparent.
    /// </summary>
    private static bool ArePixelsTransparent(Color[] pixels)
    {
        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i].a != 0)
                return false;
        }
        return true;
    }
}
