using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

// Controller button pictures; the art is not in this repository, so each glyph is a blank placeholder sprite named after its element.
public static class ControllerGlyphs
{
    private static Dictionary<string, Sprite> glyphs = new Dictionary<string, Sprite>();

    public static Sprite GetGlyph(Guid hardwareTypeGuid, int elementId, AxisRange axisRange)
    {
        return GetGlyph(hardwareTypeGuid + "_" + elementId + "_" + axisRange);
    }

    public static Sprite GetGlyph(int elementId, AxisRange axisRange)
    {
        return GetGlyph("Keyboard_" + elementId + "_" + axisRange);
    }

    private static Sprite GetGlyph(string glyphName)
    {
        Sprite glyph;
        if (!glyphs.TryGetValue(glyphName, out glyph))
        {
            glyph = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            glyph.name = glyphName;
            glyphs[glyphName] = glyph;
        }
        return glyph;
    }
}
