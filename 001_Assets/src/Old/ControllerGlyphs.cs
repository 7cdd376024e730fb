using Rewired;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps a Rewired joystick element to a character in a device-specific glyph font. Call Init once
/// before GetGlyph so the fonts are loaded.
/// </summary>
public class ControllerGlyphs
{
    //Do not make part of Rewired Controller class, because these libraries would have to be installed everywhere.
    
    //How this works: 
    //Identify the device: device name, hardware Identifier
    
    //Each device has: font name, glyphs dictionary: key = "actionID" or "controllerElementID", value = "Unicode character"
    
    #region Xbox
    
    protected static DeviceGlyphElement[] glyphsXbox = new[]{
        new DeviceGlyphElement(0, 'h'), //+left
        new DeviceGlyphElement(1, 'h'), //-left
        new DeviceGlyphElement(2, 'c'), //+right
        new DeviceGlyphElement(3, 'c'), //-right
        new DeviceGlyphElement(4, 'j'), //left trigger
        new DeviceGlyphElement(5, 'v'), //right trigger
        new DeviceGlyphElement(6, 'w'), //west button
        new DeviceGlyphElement(7, 'r'), //south button
        new DeviceGlyphElement(8, 'y'), //north button
        new DeviceGlyphElement(9, 'i'), //east button
        new DeviceGlyphElement(10, 'f'), //left shoulder
        new DeviceGlyphElement(11, 'z'), //right shoulder
        new DeviceGlyphElement(12, 'n'), //select
        new DeviceGlyphElement(13, 'l'), //start
        new DeviceGlyphElement(22, 'm'), //home
        new DeviceGlyphElement(14, 'g'), //left stick button
        new DeviceGlyphElement(15, 'x'), //right stick button
        new DeviceGlyphElement(16, 's'), //dpad up
        new DeviceGlyphElement(17, 'a'), //dpad down
        new DeviceGlyphElement(18, 'o'), //dpad left
        new DeviceGlyphElement(19, 'p'), //dpad right
        new DeviceGlyphElement(20, 'h'), //left stick horizontal
        new DeviceGlyphElement(21, 'c'), //right stick horizontal
    };
    #endregion

    #region Nintendo Switch

    /// <summary>
    /// Shared by the dual, handheld and Pro Controller entries. Both directions of an axis use one
    /// character, and several right-stick ids share one as well.
    /// </summary>
    protected static DeviceGlyphElement[] glyphsSwitchDual = new[]{
        new DeviceGlyphElement(0, 'q'), //+left
        new DeviceGlyphElement(1, 'q'), //-left
        new DeviceGlyphElement(2, 'e'), //+right
        new DeviceGlyphElement(3, 'e'), //-right
        new DeviceGlyphElement(4, 'B'), //south button
        new DeviceGlyphElement(5, 'A'), //east button
        new DeviceGlyphElement(6, 'Y'), //west button
        new DeviceGlyphElement(7, 'X'), //north button
        new DeviceGlyphElement(8, 'T'), //left trigger
        new DeviceGlyphElement(9, 'U'), //right trigger
        new DeviceGlyphElement(10, 'V'), //left shoulder
        new DeviceGlyphElement(11, 'G'), //right shoulder
        new DeviceGlyphElement(12, 'M'), //select
        new DeviceGlyphElement(13, 'P'), //start
        new DeviceGlyphElement(14, 'C'), //left stick button
        new DeviceGlyphElement(15, 'H'), //right stick button
        new DeviceGlyphElement(16, 'q'), //dpad up
        new DeviceGlyphElement(17, 'e'), //dpad down
        new DeviceGlyphElement(18, 'I'), //dpad left
        new DeviceGlyphElement(19, 'L'), //dpad right
        new DeviceGlyphElement(20, 'K'), //left stick up
        new DeviceGlyphElement(21, 'J'), //left stick down
        new DeviceGlyphElement(22, 'q'), //left stick left
        new DeviceGlyphElement(23, 'e'), //left stick right
        new DeviceGlyphElement(24, 'N'), //right stick up
        new DeviceGlyphElement(25, 'N'), //right stick down
        new DeviceGlyphElement(26, 'N'), //right stick left
        new DeviceGlyphElement(27, 'N'), //right stick right
    };

    #endregion

    #region Sony Dual Shock 4

    protected static DeviceGlyphElement[] glyphsSony = new[]{
        new DeviceGlyphElement(0, 'm'), //+left
        new DeviceGlyphElement(1, 'm'), //-left
        new DeviceGlyphElement(2, 'b'), //+right
        new DeviceGlyphElement(3, 'b'), //-right
        new DeviceGlyphElement(4, 'r'), //left trigger
        new DeviceGlyphElement(5, 'w'), //right trigger
        new DeviceGlyphElement(6, 'y'), //west button
        new DeviceGlyphElement(7, 'i'), //south button
        new DeviceGlyphElement(8, 'f'), //north button
        new DeviceGlyphElement(9, 'g'), //east button
        new DeviceGlyphElement(10, 'l'), //left shoulder
        new DeviceGlyphElement(11, 'z'), //right shoulder
        new DeviceGlyphElement(12, 'c'), //select
        new DeviceGlyphElement(13, 'j'), //start
        new DeviceGlyphElement(14, 'h'), //left stick button
        new DeviceGlyphElement(15, 'x'), //right stick button
        new DeviceGlyphElement(16, 's'), //dpad up
        new DeviceGlyphElement(17, 'a'), //dpad down
        new DeviceGlyphElement(18, 'o'), //dpad left
        new DeviceGlyphElement(19, 'p'), //dpad right
        new DeviceGlyphElement(20, 'm'), //left stick horizontal
        new DeviceGlyphElement(21, 'b'), //right stick horizontal
    };

    #endregion

    /// <summary>
    /// One glyph entry. id is the element identifier id on the device, or the template element id
    /// for template entries, and c is the character drawn with that device's font. Ids only mean
    /// something within one table: the same id names different controls in different tables, and
    /// one character may serve several ids.
    /// </summary>
    protected struct DeviceGlyphElement
    {
        public int id;
        public char c;

        public DeviceGlyphElement(int _id, char _c)
        {
            this.id = _id;
            this.c = _c;
        }
    }

    /// <summary>
    /// One known device: its Rewired hardware type GUID, the Resources path of its glyph font, and
    /// the font once Init has loaded it.
    /// </summary>
    protected class DeviceGlyph
    {
        public string deviceName = "";
        public System.Guid hardwareTypeGuid = System.Guid.Empty;
        public string fontPath = "";
        /// <summary>
        /// Filled in by Init; null before then or when the asset fails to load.
        /// </summary>
        public Font font;
        public DeviceGlyphElement[] glyphs;

        public DeviceGlyph(string _name, System.Guid _guid, string _font, DeviceGlyphElement[] _glyphs)
        {
            this.deviceName = _name;
            this.hardwareTypeGuid = _guid;
            this.fontPath = _font;
            this.glyphs = _glyphs;
        }
    }

    /// <summary>
    /// Several entries share one glyph array by reference (glyphsXbox, glyphsSwitchDual,
    /// glyphsSony), so editing a shared array changes every device that uses it. The lookup takes
    /// the first entry with a matching GUID, so each GUID should appear only once here.
    /// </summary>
    protected static DeviceGlyph[] devices =
    {
        //xbox 360
        new DeviceGlyph("XBox 360", new System.Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115"), "INPUT/GlyphFonts/Xbox One", glyphsXbox),
        //xbox one
        new DeviceGlyph("Xbox One", new System.Guid("19002688-7406-4f4a-8340-8d25335406c8"), "INPUT/GlyphFonts/Xbox One", glyphsXbox),
        //Joy-Con L
        new DeviceGlyph("Nintendo Joy-Con (L)", new System.Guid("3eb01142-da0e-4a86-8ae8-a15c2b1f2a04"), "INPUT/GlyphFonts/NintendoSwitch", new[]{
            new DeviceGlyphElement(0, 'q'), //+left
            new DeviceGlyphElement(1, 'q'), //-left
            new DeviceGlyphElement(2, 'K'), //+right
            new DeviceGlyphElement(3, 'L'), //-right
            new DeviceGlyphElement(4, 'J'), //south button
            new DeviceGlyphElement(5, 'I'), //east button
            new DeviceGlyphElement(6, 'N'), //west button
            new DeviceGlyphElement(7, 'N'), //north button
            new DeviceGlyphElement(8, 'T'), //left trigger
            new DeviceGlyphElement(9, 'V'), //left shoulder
            new DeviceGlyphElement(10, 'C'), //select
            new DeviceGlyphElement(11, 'M'), //capture
            new DeviceGlyphElement(12, 'q'), //up
            new DeviceGlyphElement(13, 'q'), //down
        }),
        //Joy-Con R
        new DeviceGlyph("Nintendo Joy-Con (R)", new System.Guid("605dc720-1b38-473d-a459-67d5857aa6ea"), "INPUT/GlyphFonts/NintendoSwitch", new[]{
            new DeviceGlyphElement(0, 'e'), //+up
            new DeviceGlyphElement(1, 'e'), //-up
            new DeviceGlyphElement(2, 'A'), //+down
            new DeviceGlyphElement(3, 'X'), //-down
            new DeviceGlyphElement(4, 'B'), //south button
            new DeviceGlyphElement(5, 'Y'), //east button
            new DeviceGlyphElement(6, 'N'), //west button
            new DeviceGlyphElement(7, 'N'), //north button
            new DeviceGlyphElement(8, 'U'), //right trigger
            new DeviceGlyphElement(9, 'G'), //right shoulder
            new DeviceGlyphElement(10, 'H'), //start
            new DeviceGlyphElement(11, 'P'), //home
            new DeviceGlyphElement(12, 'e'), //left
            new DeviceGlyphElement(13, 'e'), //right
        }),
        //Joy-Con (Dual)
        //both glyphs are the same; we'll just change the joystick id to change it
        new DeviceGlyph("Nintendo Joy-Con (Dual)", new System.Guid("521b808c-0248-4526-bc10-f1d16ee76bf1"), "INPUT/GlyphFonts/NintendoSwitch", glyphsSwitchDual),
        //Joy-Con (Handheld)
        new DeviceGlyph("Nintendo Joy-Con (Handheld)", new System.Guid("1fbdd13b-0795-4173-8a95-a2a75de9d204"), "INPUT/GlyphFonts/NintendoSwitch", glyphsSwitchDual),
        //Switch Pro Controller
        new DeviceGlyph("Nintendo Switch Pro Controller", new System.Guid("7bf3154b-9db8-4d52-950f-cd0eed8a5819"), "INPUT/GlyphFonts/NintendoSwitch", glyphsSwitchDual),
        //PS2
        new DeviceGlyph("Sony DualShock 2", new System.Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb"), "INPUT/GlyphFonts/Play Station 4", glyphsSony),
        //PS3
        new DeviceGlyph("Sony DualShock 3", new System.Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed"), "INPUT/GlyphFonts/Play Station 4", glyphsSony),
        //VirtualXbox
        new DeviceGlyph("Steam Controller (non-native)", new System.Guid("2694f4b9-9d84-4f55-9ee8-78fbba744b7d"), "INPUT/GlyphFonts/Xbox One", glyphsXbox),
        //DS4 Glyphs
        new DeviceGlyph("Sony DualShock 4", new System.Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f"), "INPUT/GlyphFonts/Play Station 4", new []{
            new DeviceGlyphElement(0, 'm'), //+left stick up
            new DeviceGlyphElement(1, 'm'), //-left stick up
            new DeviceGlyphElement(2, 'b'), //+left stick right
            new DeviceGlyphElement(3, 'b'), //-left stick right
            new DeviceGlyphElement(6, 'r'), //left trigger
            new DeviceGlyphElement(7, 'w'), //right trigger
            new DeviceGlyphElement(8, 'y'), //west button
            new DeviceGlyphElement(9, 'i'), //south button
            new DeviceGlyphElement(10, 'f'), //north button
            new DeviceGlyphElement(4, 'g'), //east button
            new DeviceGlyphElement(11, 'l'), //left shoulder
            new DeviceGlyphElement(5, 'z'), //right shoulder
            new DeviceGlyphElement(12, 'c'), //select
            new DeviceGlyphElement(13, 'j'), //start
            new DeviceGlyphElement(14, 'k'), //left stick button
            new DeviceGlyphElement(15, 'k'), //right stick button
            new DeviceGlyphElement(16, 'h'), //dpad up
            new DeviceGlyphElement(17, 'x'), //dpad down
            new DeviceGlyphElement(18, 's'), //dpad left
            new DeviceGlyphElement(19, 'a'), //dpad right
            new DeviceGlyphElement(20, 'o'), //left stick horizontal
            new DeviceGlyphElement(21, 'p'), //left stick vertical
            new DeviceGlyphElement(22, 'm'), //right stick horizontal
            new DeviceGlyphElement(23, 'b'), //right stick vertical
        }),
        //Standard Gamepad (for platform-specific standardized layouts)
        new DeviceGlyph("Standardized Gamepad (for platform-specific standardized layouts)", new System.Guid("04c23ab3-2b99-4404-a5c4-f0df7e62938f"), "INPUT/GlyphFonts/Xbox One", new[]
        {
            new DeviceGlyphElement(0, 'h'), //+left
            new DeviceGlyphElement(1, 'h'), //-left
            new DeviceGlyphElement(2, 'c'), //+right
            new DeviceGlyphElement(3, 'c'), //-right
            new DeviceGlyphElement(4, 'j'), //left trigger
            new DeviceGlyphElement(5, 'v'), //right trigger
            new DeviceGlyphElement(6, 'w'), //west button
            new DeviceGlyphElement(7, 'r'), //south button
            new DeviceGlyphElement(8, 'y'), //north button
            new DeviceGlyphElement(9, 'i'), //east button
            new DeviceGlyphElement(10, 'f'), //left shoulder
            new DeviceGlyphElement(11, 'z'), //right shoulder
            new DeviceGlyphElement(12, 'n'), //select
            new DeviceGlyphElement(13, 'l'), //start
            new DeviceGlyphElement(14, 'g'), //left stick button
            new DeviceGlyphElement(15, 'x'), //right stick button
            new DeviceGlyphElement(16, 's'), //dpad up
            new DeviceGlyphElement(17, 'a'), //dpad down
            new DeviceGlyphElement(18, 'o'), //dpad left
            new DeviceGlyphElement(19, 'p'), //dpad right
            new DeviceGlyphElement(20, 'h'), //left stick horizontal
            new DeviceGlyphElement(21, 'h'), //left stick vertical
            new DeviceGlyphElement(22, 'c'), //right stick horizontal
        }),
        //Gamepad (Template)
        new DeviceGlyph("Gamepad Template", new System.Guid("83b427e4-086f-47f3-bb06-be266abd1ca5"), "INPUT/GlyphFonts/Xbox One", new []{
            new DeviceGlyphElement(0, 'h'), //left stick +x
            new DeviceGlyphElement(1, 'h'), //left stick -x
            new DeviceGlyphElement(2, 'c'), //right stick +x
            new DeviceGlyphElement(3, 'c'), //right stick -x
            new DeviceGlyphElement(4, 'w'), //right trigger
            new DeviceGlyphElement(5, 'r'), //left trigger
            new DeviceGlyphElement(6, 'A'), //face 1
            new DeviceGlyphElement(7, 'y'), //face 2
            new DeviceGlyphElement(8, 'i'), //face 3
            new DeviceGlyphElement(9, 'A'), //face 4
            new DeviceGlyphElement(10, 'f'), //right bumper
            new DeviceGlyphElement(11, 'j'), //left bumper
            new DeviceGlyphElement(12, 'z'), //right stick button
            new DeviceGlyphElement(13, 'v'), //left stick stick button
            new DeviceGlyphElement(14, 'n'), //dpad left
            new DeviceGlyphElement(15, 'l'), //dpad right
            new DeviceGlyphElement(16, 'n'), //dpad up
            new DeviceGlyphElement(17, 'g'), //dpad down
            new DeviceGlyphElement(18, 'x'), //center right
            new DeviceGlyphElement(19, 's'), //center left
            new DeviceGlyphElement(20, 'a'), //start/menu
            new DeviceGlyphElement(21, 'o'), //select/view
            new DeviceGlyphElement(22, 'p'), //home/system
            new DeviceGlyphElement(23, 'h'), //left stick x
            new DeviceGlyphElement(24, 'c'), //left stick y
            new DeviceGlyphElement(25, 'd'), //right stick x
        }),
    };

    /// <summary>
    /// Keys reuse GUIDs from the devices table, and values group them into families. Not every
    /// device in the table has an entry here; the single Joy-Cons and handheld mode are absent.
    /// </summary>
    public static Dictionary<System.Guid, string> standardGamepads = new Dictionary<System.Guid, string>
    {
        {new System.Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115"), "XBOX"},
        {new System.Guid("19002688-7406-4f4a-8340-8d25335406c8"), "XBOX"},
        {new System.Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb"), "SONY"},
        {new System.Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed"), "SONY"},
        {new System.Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f"), "SONY"},
        {new System.Guid("2694f4b9-9d84-4f55-9ee8-78fbba744b7d"), "STEAM"},
        {new System.Guid("7bf3154b-9db8-4d52-950f-cd0eed8a5819"), "SWITCH"},
        {new System.Guid("521b808c-0248-4526-bc10-f1d16ee76bf1"), "SWITCH"},
        {new System.Guid("04c23ab3-2b99-4404-a5c4-f0df7e62938f"), "GAMEPAD"},
        {new System.Guid("83b427e4-086f-47f3-bb06-be266abd1ca5"), "GAMEPAD"},
    };
    
    /// <summary>
    /// Loads each font into the shared DeviceGlyph entries, and calling it again reloads them.
    /// Devices with the same font path each get their own Load call.
    /// </summary>
    public static void Init()
    {
        for(int i = 0; i < devices.Length; i++)
        {
            // Resources.Load takes a path relative to a Resources folder, without extension. A
            // missing asset, or one that is not a Font, leaves font null. Until Init runs every
            // font is null, and GetGlyph still returns true with a null font.
            devices[i].font = Resources.Load(devices[i].fontPath) as Font;
        }
    }
    
    /// <summary>
    /// Shared scratch list reused on every template lookup, so no list is allocated per call. Its
    /// contents only hold until the next GetGlyph call, so calls must not overlap.
    /// </summary>
    private static List<ControllerTemplateElementTarget> _tempTemplateElementTargets = new List<ControllerTemplateElementTarget>();

    /// <summary>
    /// Returns true with a one-character string and the device font when a glyph is found.
    /// Otherwise it returns false with font null and text empty.
    /// </summary>
    public static bool GetGlyph(ActionElementMap elem, out Font font, out string text)
    {
        font = null;
        text = "";
        
        //don't bother if the element isn't from a hardware joystick
        if (elem.controllerMap.controller == null || elem.controllerMap.controller.type != ControllerType.Joystick) return false;
        
        // The GUID identifies the hardware model, so every controller of the same model resolves
        // to one table entry.
        System.Guid guid = (elem.controllerMap.controller as Joystick).hardwareTypeGuid;
        int elementId = elem.elementIdentifierId;
        // -1 means no table entry has matched yet. The template fallback below only runs while it
        // is still -1.
        int deviceIndex = -1;

        //find the device
        for (int i = 0; i < devices.Length; i++)
        {
            if (devices[i].hardwareTypeGuid == guid)
            {
                deviceIndex = i;
                break;
            }
        }

        //if no devices are found, it could be a custom Controller implementation that uses a template.
        //As of Rewired 1.1, templates have access to an element mapping system that will give us what we need
        if(deviceIndex < 0 && elem.controllerMap.controller.templateCount > 0 && elem.controllerMap.controller.Templates != null)
        {
            // Only the first template is consulted, even when templateCount is greater than one.
            IControllerTemplate template = elem.controllerMap.controller.Templates[0];
            // Zero targets means the template has no element for this mapping, so there is no id
            // to look up and no glyph.
            if (template.GetElementTargets(elem, _tempTemplateElementTargets) == 0) return false;
            
            // From here the id is the template element id, not the hardware element id, so the
            // matching device entry must list template element ids. Only the first target is used.
            elementId = _tempTemplateElementTargets[0].element.id;

            //find the device based on the template GUID
            for(int i = 0; i < devices.Length; i++)
            {
                // Template GUIDs are matched against the same devices table as hardware GUIDs, so
                // template entries such as the gamepad template sit alongside hardware ones.
                if(devices[i].hardwareTypeGuid == template.typeGuid)
                {
                    deviceIndex = i;
                    break;
                }
            }
        }
        
        //stop if the device was never found
        if (deviceIndex < 0) return false;
            
        //get the glyph font
        DeviceGlyph dev = devices[deviceIndex];

        //loop over glyph ids to find one that matches this element id
        for(int i = 0; i < dev.glyphs.Length; i++)
        {
            // Lookup is by id, not array position, so entries may appear in any order; the Xbox
            // table lists 22 before 14. If an id appears twice, the first entry wins.
            if(dev.glyphs[i].id == elementId)
            {
                font = dev.font;
                // text starts empty, so it holds exactly this one character.
                text += dev.glyphs[i].c;
                
                return true;
            }
        }

        // The device is known but has no glyph for this element.
        return false;
    }
}
