using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class ControllerGlyphs
{
    //Do not make part of Rewired Controller class, because these libraries would have to be installed everywhere.
    
    //How this works: 
    //Identify the device: device name, hardware Identifier
    
    //Each device has: font name, glyphs dictionary: key = "actionID" or "controllerElementID", value = "Unicode character"
    
    #region Xbox
    
    protected static DeviceGlyphElement[] glyphsXbox = new[]{
        new DeviceGlyphElement(0, (char)'h'), //+left
        new DeviceGlyphElement(1, (char)'h'), //-left
        new DeviceGlyphElement(2, (char)'c'), //+right
        new DeviceGlyphElement(3, (char)'c'), //-right
        new DeviceGlyphElement(4, (char)'j'), //left trigger
        new DeviceGlyphElement(5, (char)'v'), //right trigger
        new DeviceGlyphElement(6, (char)'w'), //west button
        new DeviceGlyphElement(7, (char)'r'), //south button
        new DeviceGlyphElement(8, (char)'y'), //north button
        new DeviceGlyphElement(9, (char)'i'), //east button
        new DeviceGlyphElement(10, (char)'f'), //left shoulder
        new DeviceGlyphElement(11, (char)'z'), //right shoulder
        new DeviceGlyphElement(12, (char)'n'), //select
        new DeviceGlyphElement(13, (char)'l'), //start
        new DeviceGlyphElement(22, (char)'m'), //home
        new DeviceGlyphElement(14, (char)'g'), //left stick button
        new DeviceGlyphElement(15, (char)'x'), //right stick button
        new DeviceGlyphElement(16, (char)'s'), //dpad up
        new DeviceGlyphElement(17, (char)'a'), //dpad down
        new DeviceGlyphElement(18, (char)'o'), //dpad left
        new DeviceGlyphElement(19, (char)'p'), //dpad right
        new DeviceGlyphElement(20, (char)'h'), //left stick horizontal
        new DeviceGlyphElement(21, (char)'c'), //right stick horizontal
    };
    #endregion

    #region Nintendo Switch

    protected static DeviceGlyphElement[] glyphsSwitchDual = new[]{
        new DeviceGlyphElement(0, (char)'q'), //+left
        new DeviceGlyphElement(1, (char)'q'), //-left
        new DeviceGlyphElement(2, (char)'e'), //+right
        new DeviceGlyphElement(3, (char)'e'), //-right
        new DeviceGlyphElement(4, (char)'B'), //south button
        new DeviceGlyphElement(5, (char)'A'), //east button
        new DeviceGlyphElement(6, (char)'Y'), //west button
        new DeviceGlyphElement(7, (char)'X'), //north button
        new DeviceGlyphElement(8, (char)'T'), //left trigger
        new DeviceGlyphElement(9, (char)'U'), //right trigger
        new DeviceGlyphElement(10, (char)'V'), //left shoulder
        new DeviceGlyphElement(11, (char)'G'), //right shoulder
        new DeviceGlyphElement(12, (char)'M'), //select
        new DeviceGlyphElement(13, (char)'P'), //start
        new DeviceGlyphElement(14, (char)'C'), //left stick button
        new DeviceGlyphElement(15, (char)'H'), //right stick button
        new DeviceGlyphElement(16, (char)'q'), //dpad up
        new DeviceGlyphElement(17, (char)'e'), //dpad down
        new DeviceGlyphElement(18, (char)'I'), //dpad left
        new DeviceGlyphElement(19, (char)'L'), //dpad right
        new DeviceGlyphElement(20, (char)'K'), //left stick up
        new DeviceGlyphElement(21, (char)'J'), //left stick down
        new DeviceGlyphElement(22, (char)'q'), //left stick left
        new DeviceGlyphElement(23, (char)'e'), //left stick right
        new DeviceGlyphElement(24, (char)'N'), //right stick up
        new DeviceGlyphElement(25, (char)'N'), //right stick down
        new DeviceGlyphElement(26, (char)'N'), //right stick left
        new DeviceGlyphElement(27, (char)'N'), //right stick right
    };

    #endregion

    #region Sony Dual Shock 4

    protected static DeviceGlyphElement[] glyphsSony = new[]{
        new DeviceGlyphElement(0, (char)'m'), //+left
        new DeviceGlyphElement(1, (char)'m'), //-left
        new DeviceGlyphElement(2, (char)'b'), //+right
        new DeviceGlyphElement(3, (char)'b'), //-right
        new DeviceGlyphElement(4, (char)'r'), //left trigger
        new DeviceGlyphElement(5, (char)'w'), //right trigger
        new DeviceGlyphElement(6, (char)'y'), //west button
        new DeviceGlyphElement(7, (char)'i'), //south button
        new DeviceGlyphElement(8, (char)'f'), //north button
        new DeviceGlyphElement(9, (char)'g'), //east button
        new DeviceGlyphElement(10, (char)'l'), //left shoulder
        new DeviceGlyphElement(11, (char)'z'), //right shoulder
        new DeviceGlyphElement(12, (char)'c'), //select
        new DeviceGlyphElement(13, (char)'j'), //start
        new DeviceGlyphElement(14, (char)'h'), //left stick button
        new DeviceGlyphElement(15, (char)'x'), //right stick button
        new DeviceGlyphElement(16, (char)'s'), //dpad up
        new DeviceGlyphElement(17, (char)'a'), //dpad down
        new DeviceGlyphElement(18, (char)'o'), //dpad left
        new DeviceGlyphElement(19, (char)'p'), //dpad right
        new DeviceGlyphElement(20, (char)'m'), //left stick horizontal
        new DeviceGlyphElement(21, (char)'b'), //right stick horizontal
    };

    #endregion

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

    protected class DeviceGlyph
    {
        public string deviceName = "";
        public System.Guid hardwareTypeGuid = System.Guid.Empty;
        public string fontPath = "";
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

    protected static DeviceGlyph[] devices =
    {
        //xbox 360
        new DeviceGlyph("XBox 360", new System.Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115"), "INPUT/GlyphFonts/Xbox One", glyphsXbox),
        //xbox one
        new DeviceGlyph("Xbox One", new System.Guid("19002688-7406-4f4a-8340-8d25335406c8"), "INPUT/GlyphFonts/Xbox One", glyphsXbox),
        //Joy-Con L
        new DeviceGlyph("Nintendo Joy-Con (L)", new System.Guid("3eb01142-da0e-4a86-8ae8-a15c2b1f2a04"), "INPUT/GlyphFonts/NintendoSwitch", new[]{
            new DeviceGlyphElement(0, (char)'q'), //+left
            new DeviceGlyphElement(1, (char)'q'), //-left
            new DeviceGlyphElement(2, (char)'K'), //+right
            new DeviceGlyphElement(3, (char)'L'), //-right
            new DeviceGlyphElement(4, (char)'J'), //south button
            new DeviceGlyphElement(5, (char)'I'), //east button
            new DeviceGlyphElement(6, (char)'N'), //west button
            new DeviceGlyphElement(7, (char)'N'), //north button
            new DeviceGlyphElement(8, (char)'T'), //left trigger
            new DeviceGlyphElement(9, (char)'V'), //left shoulder
            new DeviceGlyphElement(10, (char)'C'), //select
            new DeviceGlyphElement(11, (char)'M'), //capture
            new DeviceGlyphElement(12, (char)'q'), //up
            new DeviceGlyphElement(13, (char)'q'), //down
        }),
        //Joy-Con R
        new DeviceGlyph("Nintendo Joy-Con (R)", new System.Guid("605dc720-1b38-473d-a459-67d5857aa6ea"), "INPUT/GlyphFonts/NintendoSwitch", new[]{
            new DeviceGlyphElement(0, (char)'e'), //+up
            new DeviceGlyphElement(1, (char)'e'), //-up
            new DeviceGlyphElement(2, (char)'A'), //+down
            new DeviceGlyphElement(3, (char)'X'), //-down
            new DeviceGlyphElement(4, (char)'B'), //south button
            new DeviceGlyphElement(5, (char)'Y'), //east button
            new DeviceGlyphElement(6, (char)'N'), //west button
            new DeviceGlyphElement(7, (char)'N'), //north button
            new DeviceGlyphElement(8, (char)'U'), //right trigger
            new DeviceGlyphElement(9, (char)'G'), //right shoulder
            new DeviceGlyphElement(10, (char)'H'), //start
            new DeviceGlyphElement(11, (char)'P'), //home
            new DeviceGlyphElement(12, (char)'e'), //left
            new DeviceGlyphElement(13, (char)'e'), //right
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
            new DeviceGlyphElement(0, (char)'m'), //+left stick up
            new DeviceGlyphElement(1, (char)'m'), //-left stick up
            new DeviceGlyphElement(2, (char)'b'), //+left stick right
            new DeviceGlyphElement(3, (char)'b'), //-left stick right
            new DeviceGlyphElement(6, (char)'r'), //left trigger
            new DeviceGlyphElement(7, (char)'w'), //right trigger
            new DeviceGlyphElement(8, (char)'y'), //west button
            new DeviceGlyphElement(9, (char)'i'), //south button
            new DeviceGlyphElement(10, (char)'f'), //north button
            new DeviceGlyphElement(4, (char)'g'), //east button
            new DeviceGlyphElement(11, (char)'l'), //left shoulder
            new DeviceGlyphElement(5, (char)'z'), //right shoulder
            new DeviceGlyphElement(12, (char)'c'), //select
            new DeviceGlyphElement(13, (char)'j'), //start
            new DeviceGlyphElement(14, (char)'k'), //left stick button
            new DeviceGlyphElement(15, (char)'k'), //right stick button
            new DeviceGlyphElement(16, (char)'h'), //dpad up
            new DeviceGlyphElement(17, (char)'x'), //dpad down
            new DeviceGlyphElement(18, (char)'s'), //dpad left
            new DeviceGlyphElement(19, (char)'a'), //dpad right
            new DeviceGlyphElement(20, (char)'o'), //left stick horizontal
            new DeviceGlyphElement(21, (char)'p'), //left stick vertical
            new DeviceGlyphElement(22, (char)'m'), //right stick horizontal
            new DeviceGlyphElement(23, (char)'b'), //right stick vertical
        }),
        //Standard Gamepad (for platform-specific standardized layouts)
        new DeviceGlyph("Standardized Gamepad (for platform-specific standardized layouts)", new System.Guid("04c23ab3-2b99-4404-a5c4-f0df7e62938f"), "INPUT/GlyphFonts/Xbox One", new[]
        {
            new DeviceGlyphElement(0, (char)'h'), //+left
            new DeviceGlyphElement(1, (char)'h'), //-left
            new DeviceGlyphElement(2, (char)'c'), //+right
            new DeviceGlyphElement(3, (char)'c'), //-right
            new DeviceGlyphElement(4, (char)'j'), //left trigger
            new DeviceGlyphElement(5, (char)'v'), //right trigger
            new DeviceGlyphElement(6, (char)'w'), //west button
            new DeviceGlyphElement(7, (char)'r'), //south button
            new DeviceGlyphElement(8, (char)'y'), //north button
            new DeviceGlyphElement(9, (char)'i'), //east button
            new DeviceGlyphElement(10, (char)'f'), //left shoulder
            new DeviceGlyphElement(11, (char)'z'), //right shoulder
            new DeviceGlyphElement(12, (char)'n'), //select
            new DeviceGlyphElement(13, (char)'l'), //start
            new DeviceGlyphElement(14, (char)'g'), //left stick button
            new DeviceGlyphElement(15, (char)'x'), //right stick button
            new DeviceGlyphElement(16, (char)'s'), //dpad up
            new DeviceGlyphElement(17, (char)'a'), //dpad down
            new DeviceGlyphElement(18, (char)'o'), //dpad left
            new DeviceGlyphElement(19, (char)'p'), //dpad right
            new DeviceGlyphElement(20, (char)'h'), //left stick horizontal
            new DeviceGlyphElement(21, (char)'h'), //left stick vertical
            new DeviceGlyphElement(22, (char)'c'), //right stick horizontal
        }),
        //Gamepad (Template)
        new DeviceGlyph("Gamepad Template", new System.Guid("83b427e4-086f-47f3-bb06-be266abd1ca5"), "INPUT/GlyphFonts/Xbox One", new []{
            new DeviceGlyphElement(0, (char)'h'), //left stick +x
            new DeviceGlyphElement(1, (char)'h'), //left stick -x
            new DeviceGlyphElement(2, (char)'c'), //right stick +x
            new DeviceGlyphElement(3, (char)'c'), //right stick -x
            new DeviceGlyphElement(4, (char)'w'), //right trigger
            new DeviceGlyphElement(5, (char)'r'), //left trigger
            new DeviceGlyphElement(6, (char)'A'), //face 1
            new DeviceGlyphElement(7, (char)'y'), //face 2
            new DeviceGlyphElement(8, (char)'i'), //face 3
            new DeviceGlyphElement(9, (char)'A'), //face 4
            new DeviceGlyphElement(10, (char)'f'), //right bumper
            new DeviceGlyphElement(11, (char)'j'), //left bumper
            new DeviceGlyphElement(12, (char)'z'), //right stick button
            new DeviceGlyphElement(13, (char)'v'), //left stick stick button
            new DeviceGlyphElement(14, (char)'n'), //dpad left
            new DeviceGlyphElement(15, (char)'l'), //dpad right
            new DeviceGlyphElement(16, (char)'n'), //dpad up
            new DeviceGlyphElement(17, (char)'g'), //dpad down
            new DeviceGlyphElement(18, (char)'x'), //center right
            new DeviceGlyphElement(19, (char)'s'), //center left
            new DeviceGlyphElement(20, (char)'a'), //start/menu
            new DeviceGlyphElement(21, (char)'o'), //select/view
            new DeviceGlyphElement(22, (char)'p'), //home/system
            new DeviceGlyphElement(23, (char)'h'), //left stick x
            new DeviceGlyphElement(24, (char)'c'), //left stick y
            new DeviceGlyphElement(25, (char)'d'), //right stick x
        }),
    };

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
    
    public static void Init()
    {
        for(int i = 0; i < devices.Length; i++)
        {
            devices[i].font = Resources.Load(devices[i].fontPath) as Font;
        }
    }
    
    private static List<ControllerTemplateElementTarget> _tempTemplateElementTargets = new List<ControllerTemplateElementTarget>();

    public static bool GetGlyph(ActionElementMap elem, out Font font, out string text)
    {
        font = null;
        text = "";
        
        //don't bother if the element isn't from a hardware joystick
        if (elem.controllerMap.controller == null || elem.controllerMap.controller.type != ControllerType.Joystick) return false;
        
        System.Guid guid = (elem.controllerMap.controller as Joystick).hardwareTypeGuid;
        int elementId = elem.elementIdentifierId;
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
            IControllerTemplate template = elem.controllerMap.controller.Templates[0];
            if (template.GetElementTargets(elem, _tempTemplateElementTargets) == 0) return false;
            
            elementId = _tempTemplateElementTargets[0].element.id;

            //find the device based on the template GUID
            for(int i = 0; i < devices.Length; i++)
            {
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
            if(dev.glyphs[i].id == elementId)
            {
                font = dev.font;
                text += dev.glyphs[i].c;
                
                return true;
            }
        }

        return false;
    }
}
