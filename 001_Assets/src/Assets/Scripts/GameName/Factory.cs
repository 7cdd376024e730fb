/*
 * Maps station ships to factory types and drives their production. A chain table gives each
 * factory four slots: two inputs, one output, and the output amount. ProcessAll runs on game time
 * in 12-unit steps for player fleets, and each Process call moves wares in a fleet's shop,
 * creating the shop if needed. FillDemandArray reads the same table to net production against
 * demand. The static lastProcessTime is saved and loaded as an integer, and Reset sets it to −12
 * so a call at time 0 processes once.
 */
using Unity.Mathematics;
using UnityEngine;

public class FactoryManager {
    /// <summary>
    /// Game-time units between production steps, measured with Player.GetTime().
    /// </summary>
    private const int processInterval = 12;

    /// <summary>
    /// Game time up to which production has been applied; it advances only in whole intervals.
    /// </summary>
    static int lastProcessTime = 0;

    /// <summary>
    /// Build prices indexed directly by (int)eFactory, just as chain is indexed by (int)eFactory ×
    /// 4, so both tables follow the enum's order.
    /// </summary>
    private static readonly int[] buildPrice = {
        30, 32, 35, 37, 39,
        10, 12, 14, 16, 20, 22, 25, 27, 29, 30,
        5, 3
    };

    /// <summary>
    /// A list of 4 wares, each unit:
    /// first two are the material needed to produce the third with an amount equal to the fourth value in the list.
    /// if the material is eWare.num then it means nothing is needed / nothing is produced.
    /// </summary>
    private static readonly eWare[] chain = new eWare[] {
        // mine_oxygen
        eWare.num, eWare.num, eWare.oxygen, eWare.nutrients,
        // mine_water
        eWare.num, eWare.num, eWare.water, eWare.uranium,
        // mine_metal
        eWare.num, eWare.num, eWare.metal_ores, eWare.minerals,
        // mine_minerals
        eWare.num, eWare.num, eWare.minerals, eWare.metal_ores,
        // mine_uranium
        eWare.num, eWare.num, eWare.uranium, eWare.water,

        // farm
        eWare.water, eWare.water, eWare.nutrients, eWare.water,
        // forge
        eWare.metal_ores, eWare.oxygen, eWare.metal_parts, eWare.water,
        // chemical_refinery
        eWare.minerals, eWare.water, eWare.chemicals, eWare.water,
        // fuel refinery
        eWare.uranium, eWare.num, eWare.nuclear_fuel, eWare.uranium,

        // clothes factory
        eWare.chemicals, eWare.num, eWare.synthetic_fibers, eWare.water,
        // medicine factory
        eWare.chemicals, eWare.nutrients, eWare.medicines, eWare.water,
        // toolshop
        eWare.chemicals, eWare.metal_parts, eWare.electronic_parts, eWare.water,
        // electronic
        eWare.electronic_parts, eWare.metal_parts, eWare.hardware, eWare.water,
        // military
        eWare.electronic_parts, eWare.chemicals, eWare.weapons, eWare.water,
        // shipyard
        eWare.hardware, eWare.metal_parts, eWare.ship_parts, eWare.water,

        // habitat
        eWare.oxygen, eWare.nutrients, eWare.num, (eWare)50,
        // landing_hangar
        eWare.nuclear_fuel, eWare.num, eWare.num, eWare.oxygen,
    };

    /// <summary>
    /// Gets the factory of a ship.
    /// </summary>
    public static eFactory GetFactoryFromShip(eShip sID) {
        // Several station variants share one factory, and the carrier counts as a landing hangar.
        // Any unlisted ship returns eFactory.num, which callers treat as "no factory".
        switch (sID) {
            case eShip.station_A_clothes_factory:
            case eShip.station_B_clothes_factory: return eFactory.clothes_factory;
            case eShip.station_A_shipyard:
            case eShip.station_B_shipyard: return eFactory.shipyard;
            case eShip.station_A_electronic:
            case eShip.station_B_electronic: return eFactory.electronic;
            case eShip.station_A_farm:
            case eShip.station_B_farm:
            case eShip.station_G_farm: return eFactory.farm;
            case eShip.station_A_habitat:
            case eShip.station_B_habitat:
            case eShip.station_G_habitat: return eFactory.habitat;
            case eShip.station_A_lab:
            case eShip.station_B_lab: return eFactory.lab;
            case eShip.station_A_military:
            case eShip.station_B_military: return eFactory.military;
            case eShip.station_A_toolshop:
            case eShip.station_B_toolshop: return eFactory.toolshop;
            case eShip.station_A_landing_hangar:
            case eShip.station_B_landing_hangar:
            case eShip.station_G_landing_hangar:
            case eShip.carrier: return eFactory.landing_hangar;

            case eShip.station_G_mine_oxygen: return eFactory.mine_oxygen;
            case eShip.station_G_mine_water: return eFactory.mine_water;
            case eShip.station_G_mine_metal: return eFactory.mine_metal;
            case eShip.station_G_mine_minerals: return eFactory.mine_minerals;
            case eShip.station_G_mine_uranium: return eFactory.mine_uranium;

            case eShip.station_G_forge: return eFactory.forge;
            case eShip.station_G_chemical_plants: return eFactory.chemical_refinery;
            case eShip.station_G_fuel_refinery: return eFactory.fuel_refinery;
        }
        return eFactory.num;
    }

    /// <summary>
    /// Gets the ship assigned to the factory.
    /// </summary>
    public static eShip GetShipFromFactory(eFactory factory) {
        // Maps only to the G station variants, so it is not the inverse of GetFactoryFromShip.
        // Factories without a case here, such as clothes_factory or lab, return eShip.num.
        switch (factory) {
            case eFactory.mine_oxygen: return eShip.station_G_mine_oxygen;
            case eFactory.mine_water: return eShip.station_G_mine_water;
            case eFactory.mine_metal: return eShip.station_G_mine_metal;
            case eFactory.mine_minerals: return eShip.station_G_mine_minerals;
            case eFactory.mine_uranium: return eShip.station_G_mine_uranium;
            case eFactory.farm: return eShip.station_G_farm;
            case eFactory.forge: return eShip.station_G_forge;
            case eFactory.chemical_refinery: return eShip.station_G_chemical_plants;
            case eFactory.fuel_refinery: return eShip.station_G_fuel_refinery;
            case eFactory.habitat: return eShip.station_G_habitat;
            case eFactory.landing_hangar: return eShip.station_G_landing_hangar;
        }
        return eShip.num;
    }

    /// <summary>
    /// Gets the ware to produce in the chain for the factory.
    /// </summary>
    /// <param name="i">The index in the ware list.</param>
    public static eWare GetFactoryMaterial(eFactory factory, int i) {
        // i selects the slot: 0 and 1 are inputs, 2 is the output, 3 is the amount stored as an
        // eWare value.
        return chain[((int)factory * 4) + i];
    }

    /// <summary>
    /// Gets the cost to build the factory in materials.
    /// </summary>
    public static int GetModulePrice(eFactory factory) {
        return buildPrice[(int)factory];
    }

    /// <summary>
    /// Gets the trl name of the given factory.
    /// </summary>
    public static string GetFactoryName(eFactory factory) {
        // The translation key is "tModule_" plus the enum name; the description key adds "_D".
        return Trl.Get("tModule_" + EnumStringFast.ToStringFast(factory));
    }

    public static string GetFactoryDescription(eFactory factory) {
        return Trl.Get("tModule_" + EnumStringFast.ToStringFast(factory) + "_D");
    }

    /// <summary>
    /// Check if the ware is a mining material.
    /// </summary>
    public static bool IsMiningMaterial(eWare ware) {
        // Relies on raw wares being declared first in eWare, ending at uranium.
        return ware <= eWare.uranium;
    }

    /// <summary>
    /// Checks if the factory is a mine.
    /// </summary>
    public static bool IsMiningUnit(eFactory factory) {
        // Mines are the leading block of eFactory up to mine_uranium; refineries are the
        // contiguous range farm to fuel_refinery.
        return factory <= eFactory.mine_uranium;
    }

    /// <summary>
    /// Checks if the factory is a refinery.
    /// </summary>
    public static bool IsRefiningUnit(eFactory factory) {
        return factory >= eFactory.farm && factory <= eFactory.fuel_refinery;
    }

    /// <summary>
    /// Counts the number of mining units in the fleet while ignoring the rest.
    /// </summary>
    public static int CountMiningUnits(Fleet fleet) {
        // Counts per ship, so two mine ships in one fleet count as 2.
        if (fleet == null) {
            return 0;
        }
        int count = 0;
        var l = fleet.GetShipsList();
        for (int i = l.Count - 1; i >= 0; i--) {
            if (IsMiningUnit(GetFactoryFromShip(l[i].shipID))) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts the number of refining units in the fleet while ignoring the rest.
    /// </summary>
    public static int CountRefiningUnits(Fleet fleet) {
        if (fleet == null) {
            return 0;
        }
        int count = 0;
        var l = fleet.GetShipsList();
        for (int i = l.Count - 1; i >= 0; i--) {
            if (IsRefiningUnit(GetFactoryFromShip(l[i].shipID))) {
                count++;
            }
        }
        return count;
    }

    public static bool IsFactoryInFleet(eFactory factory, Fleet fleet) {
        if (fleet == null) {
            return false;
        }
        foreach (var s in fleet.GetShipsList()) {
            if (factory == GetFactoryFromShip(s.shipID)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Example: lastProcessTime 0 and time 30 give itt = 2 and lastProcessTime = 24. The leftover 6
    /// units carry over to the next call.
    /// </summary>
    public static void ProcessAll() {
        if (lastProcessTime + processInterval > Player.GetTime()) {
            return;
        }

        int itt = (Player.GetTime() - lastProcessTime) / processInterval;
        lastProcessTime += itt * processInterval;

        if (itt < 1) {
            return;
        }

        var fleets = FleetManager.GetAllFleets();
        for (int f = 0; f < fleets.Length; f++) {
            // Only player fleets produce; all other fleets are skipped.
            if (!fleets[f].IsPlayerFleet()) {
                continue;
            }

            var l = fleets[f].GetShipsList();
            // Repeats the whole fleet itt times to catch up on missed intervals. Ships run in list
            // order, so output from one factory can feed a later one in the same pass.
            for (int i = 0; i < itt; i++) {
                foreach (var s in l) {
                    var fac = GetFactoryFromShip(s.shipID);
                    if (fac != eFactory.num) {
                        Process(fac, fleets[f].GetID());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Processes a factory adding or removing wares.
    /// </summary>
    private static void Process(eFactory type, string fleetID) {
        // A fleet's shop is created the first time any of its factories produces.
        var shop = ShopManager.GetShop(fleetID);
        if (shop == null) {
            shop = ShopManager.AddShop(fleetID);
        }

        var mat = chain[(int)type * 4 + 2];
        // The fourth slot is a count cast to eWare; for example, the habitat's (eWare)50 yields
        // 50.
        int amount = (int)chain[(int)type * 4 + 3];

        // Production stops once the output stock exceeds 99, or when the amount is below 1.
        if (shop.GetNum(mat) > 99 || amount < 1) {
            return;
        }

        var mat1 = chain[(int)type * 4];
        if (mat1 != eWare.num && shop.GetNum(mat1) < 1) {
            return;
        }

        var mat2 = chain[(int)type * 4 + 1];
        // When both inputs are the same ware, as for the farm (water, water), two units must be in
        // stock.
        if (mat2 != eWare.num && shop.GetNum(mat2) < (mat2 == mat1 ? 2 : 1)) {
            return;
        }

        // Inputs are consumed only after every check has passed, so a factory never partly
        // consumes its inputs.
        if (mat1 != eWare.num) {
            shop.Add(mat1, -1);
        }
        if (mat2 != eWare.num) {
            shop.Add(mat2, -1);
        }

        // With no output ware, the amount is paid as gold; for example, a habitat consumes one
        // oxygen and one nutrients and adds 50 gold.
        if (mat == eWare.num) {
            // it is gold
            GoldManager.Add(amount);
        } else if (amount > 0) {
            shop.Add(mat, amount);
        }
    }

    /// <summary>
    /// Gets the production and demand information from the chain.
    /// </summary>
    public static void FillDemandArray(string fleetID, ref int[] production, ref int[] demand) {
        // Both arrays are indexed by eWare and zeroed using demand's length, so production must be
        // at least as long. An unknown fleet leaves them all zero.
        for (int i = 0; i < demand.Length; i++) {
            demand[i] = 0;
            production[i] = 0;
        }

        var fleet = FleetManager.GetFleetByID(fleetID);
        if (fleet == null) {
            return;
        }

        foreach (var s in fleet.GetShipsList()) {
            var f = GetFactoryFromShip(s.shipID);
            if (f == eFactory.num) {
                continue;
            }
            
            var mat1 = chain[(int)f * 4];
            if (mat1 != eWare.num) {
                demand[(int)mat1] += 1;
            }

            var mat2 = chain[(int)f * 4 + 1];
            if (mat2 != eWare.num) {
                demand[(int)mat2] += 1;
            }

            var pro = chain[(int)f * 4 + 2];
            if (pro != eWare.num) {
                production[(int)pro] += (int)chain[(int)f * 4 + 3];
            }
        }

        // Nets each ware. Example: demand 3 and production 5 leave production 2 and demand 0;
        // demand 5 and production 3 leave demand 2 and production 0.
        for (int i = 0; i < demand.Length; i++) {
            if (demand[i] <= 0 || production[i] <= 0) {
                continue;
            }

            if (demand[i] <= production[i]) {
                production[i] -= demand[i];
                demand[i] = 0;
            } else {
                demand[i] -= production[i];
                production[i] = 0;
            }
        }
    }

    public static void Reset() {
        // Starting at −12 makes the first ProcessAll at time 0 run exactly one step and set
        // lastProcessTime to 0.
        lastProcessTime = -processInterval;
    }

    public static string GetSaveString() {
        return lastProcessTime.ToString() ?? "";
    }

    /// <summary>
    /// Expects the integer written by GetSaveString; int.Parse throws FormatException on any other
    /// text.
    /// </summary>
    public static void LoadFromString(string s) {
        lastProcessTime = int.Parse(s);
    }
}
