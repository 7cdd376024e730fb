/*
 * Holds one nation's expansion settings and the sectors it has settled. From these it decides when
 * a sector has built up enough expanse ratio to expand further, creates fleets and units when
 * settling, and scores star system locations for ground and space building. Initialize must run
 * before IsReadyForExpanseFrom, because it replaces the default threshold of 20 with a sum based
 * on the allowed unit types. Location scoring reads ExpanseModule's shared temporary tables,
 * indexed by location index.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

[Serializable]
class NationExpanse {
    public eNation nation;
    public AnimationCurve expanseTendency;
    [EnumFlags]
    public ExpanseModule.UnitType allowedUnits;
    public int maxMines = 5;
    public int maxOutposts = 3;
    public int maxDepots = 2;
    public int maxStations = 2;

    [HideInInspector]
    public List<SectorInfo> sectors = new List<SectorInfo>();

    /// <summary>
    /// Expansion threshold compared against a sector's expanseRatio; Initialize overwrites the
    /// default of 20.
    /// </summary>
    int ratioBeforeNewExpanse = 20;
    /// <summary>
    /// Bit i of allowedUnits adds factor i to the threshold; for example, allowing only bits 0 and
    /// 3 gives 5 + 10 = 15.
    /// </summary>
    static readonly int[] UnitsExpanseFactor = { 5, 2, 2, 10 };

    public void Initialize() {
        ratioBeforeNewExpanse = 0;
        for (int i = 0; i < UnitsExpanseFactor.Length; i++) {
            if (allowedUnits.HasFlag((ExpanseModule.UnitType)(1 << i))) {
                ratioBeforeNewExpanse += UnitsExpanseFactor[i];
            }
        }
    }

    public bool IsReadyForExpanseFrom(SectorInfo info, bool settleIfNoAction) {
        if (info == null) {
            return false;
        }
        // The curve is sampled at progress toward the threshold, capped at 1. Example: ratio 10,
        // threshold 15 gives t = 0.667; if the curve returns 0.6, then 10 × 1.6 = 16 > 15 and the
        // sector is ready. A sector with no action yet is also ready when settleIfNoAction is set.
        float tScore = math.min(1.0f, info.expanseRatio / (float)ratioBeforeNewExpanse);
        return info.expanseRatio * (1.0f + expanseTendency.Evaluate(tScore)) > ratioBeforeNewExpanse
            || (settleIfNoAction && !info.anyActionTaken);
    }

    /// <summary>
    /// Linear search that returns the first sector with a matching ID, or null.
    /// </summary>
    public SectorInfo GetSectorInfo(string ssID) {
        for (int i = 0; i < sectors.Count; i++) {
            if (sectors[i].ID == ssID) {
                return sectors[i];
            }
        }
        return null;
    }

    public bool IsInSector(string ssID) {
        return GetSectorInfo(ssID) != null;
    }

    /// <summary>
    /// Looks the sector up before adding it, so each system ID gets at most one SectorInfo.
    /// </summary>
    public SectorInfo GetOrCreateSector(StarSystem ss) {
        var sectorInfo = GetSectorInfo(ss.id);
        if (sectorInfo == null) {
            sectorInfo = new SectorInfo(this, ss);
            sectors.Add(sectorInfo);
        }
        return sectorInfo;
    }

    public ExpanseUnit SettleIn(StarSystem ss, SpaceLocation loc, ExpanseModule.UnitType type) {
        const string prefix = "EF";

        var sectorInfo = GetOrCreateSector(ss);
        // The shared counter is post-incremented, so each settlement gets a fresh "EF"-prefixed
        // fleet ID.
        var fleet = new Fleet(prefix + ExpanseModule.nextFleetId++, ss, loc.id, eFleetState.known, true);
        fleet.SetNation(nation);
        // Depots keep the fleet's default name; all other types get a generated station name.
        if (type != ExpanseModule.UnitType.Depot) {
            fleet.SetName(RandomNames.GetStationName(-1));
        }
        FleetManager.Add(ss, fleet);

        ExpanseUnit unit;
        // Mines become ground units, stations become space units, and any other type uses the base
        // ExpanseUnit.
        if (type == ExpanseModule.UnitType.Mine) {
            unit = new GroundExpanseUnit(this, sectorInfo, fleet, type);
        } else if (type == ExpanseModule.UnitType.Station) {
            unit = new SpaceExpanseUnit(this, sectorInfo, fleet, type);
        } else {
            unit = new ExpanseUnit(this, sectorInfo, fleet, type);
        }

        // Marking the sector as acted on disables the settleIfNoAction shortcut in
        // IsReadyForExpanseFrom for this sector.
        sectorInfo.anyActionTaken = true;
        sectorInfo.units.Add(unit);

        unit.Build();

        return unit;
    }

    /// <summary>
    /// Builds a deterministic generator from the nation, the number after the sector ID's first
    /// character, and offset. The same inputs always give the same sequence. The seed arithmetic
    /// wraps inside unchecked instead of throwing.
    /// </summary>
    public Unity.Mathematics.Random GetRandom(SectorInfo sector, int offset = 0) {
        var r = new Unity.Mathematics.Random();
        int s = int.Parse(sector.ID.Substring(1));
        unchecked {
            uint seed = (uint)(0xC93773C3L + (int)nation * 104_263_988 + s * 759_992 + offset);
            r.InitState(seed);
        }
        return r;
    }

    /// <summary>
    /// A location is buildable only if it has an ID, is accessible, is not a wormhole, and has no
    /// temporary fleet recorded at its index.
    /// </summary>
    private bool CanBuildOnLocation(SpaceLocation loc, int locIdx) {
        return !(string.IsNullOrEmpty(loc.id)
            || !loc.Accesible()
            || loc.IsWormhole
            || ExpanseModule.locTempFleets[locIdx] != null);
    }

    /// <summary>
    /// −100 marks a rejected location. Example: a planet location (ID starting with 'P', no 'M')
    /// with a surface, in hi_orbit, with one own-nation fleet on that planet scores 10 + 2 + 1 =
    /// 13. The Earth Pacific and cloud checks run last and override any accumulated score.
    /// </summary>
    public int GetGroundLocationScore(StarSystem ss, int locIdx) {
        var loc = ss.loc[locIdx];
        if (!CanBuildOnLocation(loc, locIdx)) {
            return -100;
        }
        int score = 0;

        // Priority to location with a surface
        if (loc.HasSurface()) {
            score += 10;
        }

        // MOON : -5
        if (loc.id.IndexOf('M') != -1) {
            score -= 5;
        }

        // Not a planet : -50
        // Planet = 2 points per planet owned by the nation, -50 for each planet owned by someone else.
        if (loc.id[0] != 'P') {
            score -= 50;
        } else {
            score += ScorePlanetNations(loc, 2);
        }
        
        // It is low orbit : -5, orbit : -3, hi orbit : +1
        if (loc.location == eLocation.lo_orbit) {
            score -= 5;
        }
        if (loc.location == eLocation.orbit) {
            score -= 3;
        }
        if (loc.location == eLocation.hi_orbit) {
            score += 1;
        }

        // Earth Pacific -> no mine
        if (loc.location == eLocation.earth_pacific) {
            return -100;
        }

        // Clouds can't have Mines.
        if (loc.IsCloud()) {
            return -100;
        }

        return score;
    }

    /// <summary>
    /// Locations with a surface are rejected here. Example: an ID starting with 'P' and containing
    /// 'M', in orbit, with no surface and no fleets on the planet, scores 5 + 10 + 4 = 19.
    /// </summary>
    public int GetSpaceLocationScore(StarSystem ss, int locIdx) {
        var loc = ss.loc[locIdx];
        if (!CanBuildOnLocation(loc, locIdx)) {
            return -100;
        }
        int score = 0;

        // Space can't have a surface
        if (loc.HasSurface()) {
            return -100;
        }

        // MOON
        if (loc.id.IndexOf('M') != -1) {
            score += 5;
        }

        // Planets are the best locations
        // -1 point per planet owned by the nation, -50 points per planet owned by someone else.
        if (loc.id[0] == 'P') {
            score += 10;
            // A negative self score spreads a nation's stations across planets instead of stacking
            // them.
            score += ScorePlanetNations(loc, -1);
        }

        // It is low orbit : -5, orbit : +4, hi orbit : +2
        if (loc.location == eLocation.lo_orbit) {
            score -= 5;
        }
        if (loc.location == eLocation.orbit) {
            score += 4;
        }
        if (loc.location == eLocation.hi_orbit) {
            score += 2;
        }

        // Clouds are good location
        if (loc.IsCloud()) {
            score += 1;
        }

        return score;
    }

    /// <summary>
    /// The planet index comes from the ID's second character ('1' gives 0). It selects a block of
    /// MaxLocationsPerPlanet entries, scanning at most 16 and stopping at the first −1. Each
    /// occupied location adds −50 for another nation or selfScore for this one.
    /// </summary>
    private int ScorePlanetNations(SpaceLocation loc, int selfScore) {
        int score = 0;
        int pIdx = loc.id[1] - '1';
        for (int i = 0; i < 16; i++) {
            int idx = i + pIdx * ExpanseModule.MaxLocationsPerPlanet;
            if (ExpanseModule.planetsTempLocations[idx] == -1) {
                break;
            }
            var stationIdx = ExpanseModule.planetsTempLocations[idx];
            if (ExpanseModule.locTempFleets[stationIdx] != null) {
                if (ExpanseModule.locTempFleets[stationIdx].GetNation() != nation) {
                    score -= 50;
                }
                else {
                    score += selfScore;
                }
            }
        }
        return score;
    }
}
