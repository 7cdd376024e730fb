/** One mission objective: a squadron spawned from a fleet, and what the player has to do with it. */
public class Task {
    public eTask type;
    public eqType eType;
    public int num;
    public Squadron squadron;

    public static eqType GetEqType(eShip ship){
        switch (ShipsManager.GetGroup(ship)){
            case ShipsManager.Group.SpaceStation:
            case ShipsManager.Group.GroundStation:
            case ShipsManager.Group.Static: return eqType.station;
            case ShipsManager.Group.Carrier:
            case ShipsManager.Group.Capital: return eqType.capitalShip;
            case ShipsManager.Group.Minor: return eqType.fighter;
        }
        return eqType.none;
    }

    // spawns the squadron
    public void Reset(){
        if (squadron != null){
            squadron.StartSquadron();
        }
    }

    public int GetCount(){
        return squadron != null ? squadron.GetCount() : 0;
    }

    public int GetInterceptorsCount(){
        return squadron != null ? squadron.GetInterceptorsCount() : 0;
    }

    public eShip GetShipID(){
        if (squadron == null || squadron.prefab == null) return eShip.undefined;
        return ShipsManager.GetShipID(squadron.prefab.name);
    }

    // canFail: a lost friend fails the mission (a destroyed enemy squadron completes its task)
    public eTaskResult GetResult(bool canFail){
        if (type == eTask.destroyEnemy){
            return GetCount() < 1 ? eTaskResult.completed : eTaskResult.none;
        }
        if (type == eTask.protectFriend && canFail && num > 0 && GetCount() < 1){
            return eTaskResult.failed;
        }
        return eTaskResult.none;
    }

    public string GetReason(){
        if (type == eTask.protectFriend){
            return Trl.Get("tFailReason_FriendDestroyed");
        }
        return "";
    }
}
