/*
 * Builds display names and map labels for space locations, and answers a few structural queries
 * about them. A name is a base part plus a suffix for orbit height, clouds or surface. The base
 * part is asteroid field or belt text, a planet or moon name, or a translated icon name. Sol,
 * system id "S0", uses fixed planet keys. Every other system takes planet names from a seeded pick
 * in starNames, so the same id in the same system always gets the same name. Planet-related ids
 * start with 'P' and carry the planet digit in their second character.
 */
using System.Diagnostics.CodeAnalysis;
using Unity.Mathematics;

public static class SpaceLocationUtility {
    /// <summary>
    /// Translation keys for Sol planets, indexed by the planet digit minus one, so "P1" reads the
    /// first entry.
    /// </summary>
    private static readonly string[] solStarNames = new[] {
        "tMercury", "tVenus", "tEarth", "tMars", "tJupiter", "tSaturn", "tUran", "tNeptune"
    };

    /// <summary>
    /// Name pool for planets outside Sol; GetStarNameAny picks an entry by seeded random and uses
    /// it without translation.
    /// </summary>
    private static readonly string[] starNames = new[] {
        "Asseh","Mat","Ena", "Shynd", "Athuf", "Andruth", "Chel", "Zeotho", "Doindreh", "Man", "Trol", "Hendro", "Olu", "Voka", "Lus", "Yar", "Sat", "Oindramu", "Kic", "Sholdudun", "Ves", "Cheth", "Flof", "Voh", "Zot", "Shuh", "Athuth", "Scas", "Olecuh", "Crusni", "Ohpith", "Lartin", "Rithi", "Firur", "Unu", "Aibo", "Sasso", "Nit", "Fent", "Sallath", "Fumuth", "Zildibio", "Ellasir", "Zotu", "Jadam", "Oivice", "Creot", "Fuc", "Jotisou", "Crethuco", "Filsi", "Ruhpom", "Mol", "Kegoscus", "Wiguvou", "Ulsol", "Bur", "Isivia", "Tribidum", "Oballoum", "Fut", "Asnac", "Hispa", "Flubeth", "Chel", "Antu", "Dih", "Fathes", "Ushus", "Espe", "Zeoma", "Crut", "Ihpu", "Ancarret", "Posnuh", "Fugoh", "Flatu", "Sel", "Olal", "Fevas", "Chinechom", "Fyn", "Etubios", "Yevin", "Uri", "Yusset", "Ilet", "Kirtecias", "Zeaffimoth", "Mun", "Jyth", "Vis", "Zan", "Uthin", "Findro", "Trendruc", "Fos", "Kath", "Uamo", "Roidu"
    };

    /// <summary>
    /// Looks up both ids through SpaceMap and joins the system's own name with the location name as
    /// "System, Location". The location is named for systemId, not for the current system.
    /// </summary>
    public static string GetFullName(string systemId, string locId) {
        var star = SpaceMap.GetStarSystem(systemId);
        var loc = star.GetLocation(locId);
        
        var systemName = star.GetMyName();
        var locName = GetName(loc, systemId);
        return $"{systemName}, {locName}";
    }

    /// <summary>
    /// Names the location as if it belonged to the star system that SpaceMap currently has active.
    /// </summary>
    public static string GetName(this SpaceLocation location) {
        return GetName(location, SpaceMap.GetCurrentStarSystem().id);
    }

    /// <summary>
    /// Prefixes of location enum names; AddNameDetails skips the prefix and one more character and
    /// uses the rest as a translation key.
    /// </summary>
    private static readonly string[] surfaceParts = new string[] { "earth" };
    
    
    /// <summary>
    /// An empty id gives empty text. A planet id of exactly two characters, such as "P4", gets its
    /// full name. A wormhole shows the name of the system at its other end, but only once
    /// JumpedWormholes has it. Any other location, moon ids included, gets empty text.
    /// </summary>
    public static string GetLabel(this SpaceLocation location) {
        if (string.IsNullOrEmpty(location.id)) {
            return string.Empty;
        }

        var currentSystemId = SpaceMap.GetCurrentStarSystem().id;

        if (location.id.Length == 2 && location.id[0] == 'P') {
            return location.GetName(currentSystemId);
        }
        if (location.icon == eSpaceLocationIcon.wormhole) {
            var wh = SpaceMap.GetWormhole(currentSystemId, location.id);

            if (!JumpedWormholes.Has(wh)) {
                return string.Empty;
            }
            
            // Whichever end of the wormhole is not the current system is the one named.
            if (wh.system_A_ID != currentSystemId) {
                return SpaceMap.GetStarSystem(wh.system_A_ID).GetMyName();    
            }
            return SpaceMap.GetStarSystem(wh.system_B_ID).GetMyName();    
        }
        
        return string.Empty;
    }
    
    /// <summary>
    /// Chooses the Sol or the generic naming path by system id, then appends the suffix from
    /// AddNameDetails and trims the result, which removes a leading space when the base part is
    /// empty.
    /// </summary>
    public static string GetName(this SpaceLocation location, string systemId) {
        string name;
        if (systemId == "S0") {
            name = GetNameOfSol(location);
        } else {
            name = GetNameOfAny(systemId, location);
        }
        name += AddNameDetails(location);
        
        return name.Trim();
    }

    /// <summary>
    /// An asteroid name from GetSpaceObjectName takes precedence. Otherwise ids starting with 'P'
    /// get a planet or moon name, and anything else gets its translated icon name, built as "t"
    /// plus the icon name with its first letter uppercased.
    /// </summary>
    private static string GetNameOfSol(SpaceLocation location) {
        var name = GetSpaceObjectName(location);
        if (string.IsNullOrEmpty(name)) {
            if (location.id[0] == 'P') {
                name += GetStarNameSol(location);
            } else {
                name += Trl.Get("t" + EnumStringFast.ToStringFast(location.icon).UppercaseFirst());
            }
        }

        return name;
    }

    private static string GetStarNameSol(SpaceLocation location) {
        // The second id character is the planet digit, with '1' mapping to index 0.
        var planetIndex = location.id[1] - '1';
        
        string name;
        var moonIndex = location.id.IndexOf('M');
        if (moonIndex != -1) {
            // moon                    
            var parentId = location.id.Substring(0, moonIndex+2);
            // Takes the text from the icon of the Sol location whose id is the prefix ending one
            // character after 'M'; for "P3M1" that prefix is the whole id.
            var parentPlanet = SpaceMap.GetStarSystem("S0").GetLocation(parentId);
            name = Trl.Get("t" + EnumStringFast.ToStringFast(parentPlanet.icon).UppercaseFirst());
        } else {
            // normal planet                                
            name = Trl.Get(solStarNames[planetIndex]);
        }

        return name;
    }


    /// <summary>
    /// The planet index and the numeric part of the system id form the seed, so "P3" in "S12" seeds
    /// with 2 * 8724 + 12 * 769478 = 9251184 and always draws the same entry. A moon id has the
    /// same planet digit, so it shares its planet's entry and gets a translated moon suffix.
    /// </summary>
    private static string GetStarNameAny(string systemId, string id) {
        var planetIndex = id[1] - '1';
        unchecked {
            planetIndex = new Unity.Mathematics.Random(
                (uint) (planetIndex * 8724 + int.Parse(systemId.Substring(1)) * 769478)
                ).NextInt(0, starNames.Length);
                        
        }
        var name = starNames[planetIndex];
        if (id.IndexOf('M') != -1) {
            // moon 
            name += " - " + Trl.Get("tMoon").ToLower(); 
        }

        return name;
    }

    /// <summary>
    /// Makes the same choice as GetNameOfSol, but takes planet and moon names from GetStarNameAny
    /// for the given system.
    /// </summary>
    private static string GetNameOfAny(string systemId, SpaceLocation location) {
        var name = GetSpaceObjectName(location);
        if (string.IsNullOrEmpty(name)) {
            if (location.id[0] == 'P') {
                name += GetStarNameAny(systemId, location.id);
            } else {
                name += Trl.Get("t" + EnumStringFast.ToStringFast(location.icon).UppercaseFirst());
            }
        }
        return name;
    }

    /// <summary>
    /// Returns empty text for anything but asteroid fields and belts, and callers read that as "use
    /// the planet or icon name". For a field, only the last id character is checked: if it is a
    /// digit it is appended, so an id ending in "2" gives the field text plus " 2".
    /// </summary>
    private static string GetSpaceObjectName(SpaceLocation location) {
        var name = string.Empty;
        switch (location.location) {
            case eLocation.asteroidsField:
                name += Trl.Get("tAsteroidsField");
                var asteroidDigitId = location.id.Substring(location.id.Length - 1);
                if (int.TryParse(asteroidDigitId, out _)) {
                    name += " " + asteroidDigitId;
                }

                break;
            case eLocation.asteroidsBelt:
                name += Trl.Get("tAsteroidsBelt");
                break;
        }

        return name;
    }

    /// <summary>
    /// Builds only the suffix. First comes one orbit part, chosen by location kind. Then, for a
    /// location with a surface or atmosphere, one part is taken from its enum name: clouds, a
    /// generic surface, or the text after a surfaceParts prefix, so a name like earth_desert gives
    /// key "tDesert". Each part starts with " - " and is lowercased.
    /// </summary>
    private static string AddNameDetails(SpaceLocation location) {
        string name = string.Empty;
        switch (location.location) {
            case eLocation.lo_orbit:
                name += " - " + Trl.Get("tLowOrbit").ToLower();
                break;
            case eLocation.orbit:
                name += " - " + Trl.Get("tOrbit").ToLower();
                break;
            case eLocation.hi_orbit:
                name += " - " + Trl.Get("tHighOrbit").ToLower();
                break;
        }

        if (location.HasSurface() || location.HasAtmosphere()) {
            var str = EnumStringFast.ToStringFast(location.location);
            if (str.IndexOf("clouds") != -1) {
                name += " - " + Trl.Get("tClouds").ToLower();
            } else if (str.IndexOf("surface") != -1) {
                name += " - " + Trl.Get("tPlanetSurface").ToLower();
            } else {
                for (var i = 0; i < surfaceParts.Length; i++) {
                    if (str.IndexOf(surfaceParts[i]) != -1) {
                        var surfaceName = str.Substring(surfaceParts[i].Length + 1);
                        name += " - " + Trl.Get("t" + surfaceName.UppercaseFirst()).ToLower();
                        break;
                    }
                }
            }
        }

        return name;
    }

    /// <summary>
    /// Lists the surface locations that a body with the given icon can have. Earth offers four and
    /// each other listed icon one; any icon not listed returns null, which callers must handle.
    /// </summary>
    public static eLocationOn[] GetPossibleSurfaces(eSpaceLocationIcon icon) {
        switch (icon) {
            case eSpaceLocationIcon.mars:
                return new[] { eLocationOn.surface_mars };
            case eSpaceLocationIcon.titan:
                return new[] { eLocationOn.surface_titan };
            case eSpaceLocationIcon.earth:
                return new[] {
                    eLocationOn.earth_desert,
                    eLocationOn.earth_europe,
                    eLocationOn.earth_pacific,
                    eLocationOn.earth_winter,
                };
            case eSpaceLocationIcon.io:
                return new[] { eLocationOn.surface_io };
            case eSpaceLocationIcon.ganymede:
                return new[] { eLocationOn.surface_ganymede };
            case eSpaceLocationIcon.europa:
                return new[] { eLocationOn.earth_europe };
            case eSpaceLocationIcon.callisto:
                return new[] { eLocationOn.surface_calisto };
            case eSpaceLocationIcon.mercury:
                return new[] { eLocationOn.surface_mercury };
            case eSpaceLocationIcon.jupiter:
                return new[] { eLocationOn.jupiter_clouds };
            case eSpaceLocationIcon.saturn:
                return new[] { eLocationOn.saturn_clouds };
            case eSpaceLocationIcon.uran:
                return new[] { eLocationOn.uran_clouds };
            case eSpaceLocationIcon.neptune:
                return new[] { eLocationOn.neptune_clouds };
            case eSpaceLocationIcon.giant_blue:
                return new[] { eLocationOn.blue_giant_clouds };
            case eSpaceLocationIcon.giant_cyan:
                return new[] { eLocationOn.cyan_giant_clouds };
            case eSpaceLocationIcon.giant_green:
                return new[] { eLocationOn.green_giant_clouds };
            case eSpaceLocationIcon.giant_orange:
                return new[] { eLocationOn.orange_giant_clouds };
            case eSpaceLocationIcon.giant_red:
                return new[] { eLocationOn.red_giant_clouds };
            case eSpaceLocationIcon.giant_violet:
                return new[] { eLocationOn.violet_giant_clouds };
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns null unless the id is non-empty and starts with 'P'; otherwise it hands the full id
    /// and 2 to the star system's GetLocation.
    /// </summary>
    public static SpaceLocation GetPlanetOf(StarSystem ss, SpaceLocation loc) {
        if (string.IsNullOrEmpty(loc.id)) {
            return null;
        }

        if (loc.id[0] != 'P') {
            return null;
        }

        return ss.GetLocation(loc.id, 2);
    }

    /// <summary>
    /// Writes into result the ss.loc index of each location whose id starts with 'P' and has the
    /// same planet digit as planetLoc; this includes longer ids with that prefix, such as moon ids.
    /// It returns how many indices were written. The scan runs from the end, so indices come out in
    /// descending order. The result array must be large enough, and ids shorter than two characters
    /// are skipped.
    /// </summary>
    public static int GetPlanetLocations(StarSystem ss, SpaceLocation planetLoc, int[] result) {
        var r = 0;
        for (int i = ss.loc.Count - 1; i >= 0; --i) {
            var locId = ss.loc[i].id;
            if (locId.Length < 2) {
                continue;
            }
            if (locId[0] != 'P') {
                continue;
            }
            if (locId[1] != planetLoc.id[1]) {
                continue;
            }
            result[r++] = i;
        }

        return r;
    }
}
