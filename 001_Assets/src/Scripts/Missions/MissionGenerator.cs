/*
 * Turns the fleets around the player into squadrons, with one task per squadron, kept in the
 * static tasks array that Mission copies. GenerateSquadrons lays the fleets out along z, enemies
 * on the positive side and friends on the negative, and spaces station groups 600 units apart. It
 * then types each squadron's task by side, station content and protection. SpawnObjects resets
 * every task, and a persistent Mission Data object survives scene loads and is emptied on each
 * Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionGenerator : MonoBehaviour {
    public static MissionGenerator instance;
    /// <summary>
    /// Created once and kept across scenes; its children are destroyed on every Awake, but the
    /// object itself is kept.
    /// </summary>
    public  static GameObject missionData;
    public static Location location;

    public static Task[] tasks;

    public static bool customMissionIsTest=false;

    public static int locationID = (int) eLocation.space;

    /// <summary>
    /// Stays true until one frame after Start, then becomes false.
    /// </summary>
    public static bool doubledRewardByVideo = true;


    private void Awake(){
        instance = this;
        if (missionData == null){
            missionData=new GameObject();
            missionData.name = "Mission Data";
            DontDestroyOnLoad(missionData);
        }
        ClearMissionData();
    }

    public IEnumerator Start(){
        yield return null;
        doubledRewardByVideo = false;
    }

    public static void ClearMissionData(){
        if(missionData != null){
            Transform[] objects = missionData.GetComponentsInChildren<Transform>();
            foreach(Transform child in objects){
                // GetComponentsInChildren includes the root's own Transform, so the root is
                // skipped.
                if(child.gameObject != missionData){
                    Destroy(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Needs instance, which Awake sets.
    /// </summary>
    public static void GenerateSquadronsFromFleets(){
      instance.GenerateSquadrons();
    }

    private void GenerateSquadrons(){
      FleetManager.CalculateFleetsAroundPlayer();
      Fleet[] fleets = FleetManager.fleetsAround;


      //Max number of tasks - reserve + 2 * 50(AB) + 2 * 20(stations) + (friendly 2*3(types))
      tasks = new Task[128];

      int index = 0;
      float zFriend = 200;

      bool haveABInStation = false;
      int enemyStationsCounter = 0;
      int friendlyStationsCounter = 0;

      for (int i = 0; i < fleets.Length; i++){
        Fleet f = fleets[i];
        if (f.HaveStationAB()){
          haveABInStation = true;
        }

        int count = f.CountDepotOrOputpost();
        if (f.IsEnemy()){
          enemyStationsCounter += count;
        }else{
          friendlyStationsCounter += count;
        }
      }

      // A station AB adds one station to both sides.
      if (haveABInStation){
        enemyStationsCounter++;
        friendlyStationsCounter++;
      }

      // Integer division comes first: 3 stations give 3/2*600 = 600, and 1 station gives 0.
      float zFriendStation = friendlyStationsCounter / 2 * 600;
      float zEnemy = enemyStationsCounter / 2 * 600;

      // On terrain, fighter groups start at height 0 instead of 200.
      if (Location.HasTerrain()){
        zFriend = 0;
      }

      for (int i = 0; i < fleets.Length; i++){
        Fleet f = fleets[i];
        // Only a side with more than one station spreads its depots; each placed fleet pushes that
        // side's next station 600 further along z.
        bool setDepotPosition = (f.CountDepotOrOputpost() > 0 && (f.IsEnemy() ? enemyStationsCounter : friendlyStationsCounter) > 1);

        // Fleet i starts 100 higher than fleet i-1, at z +2000 for enemies or -2000 for friends;
        // stations sit at height 200.
        Squadron[] newSquadron = f.GenerateSquadrons(new Vector3(0, zFriend + i * 100, f.IsEnemy() ? 2000 : - 2000), new Vector3(0, 200, f.IsEnemy() ? 0 + zEnemy: 2000 + zFriendStation), setDepotPosition);

        if (setDepotPosition){
          if (f.IsEnemy()){
            zEnemy += 600;
          }else{
            zFriendStation += 600;
          }
        }

        if (newSquadron != null){
          for (int j = 0; j < newSquadron.Length; j++){
            if(newSquadron[j] == null) continue;

            tasks[index] = new Task();

            if (f.IsEnemy()){
              // An enemy fleet made only of stations, or with no ship list, gets defendEnemy
              // instead of destroyEnemy, so it is not counted as a target.
              bool IsEnemyStation = true;
              if (f.GetShipsList() != null){
                for (int q = 0; q < f.GetShipsList().Count; q++){
                  if(!ShipsManager.IsStation(f.GetShipsList()[q].shipID))
                    IsEnemyStation = false;
                }
              }
              tasks[index].type = (!IsEnemyStation)? eTask.destroyEnemy : eTask.defendEnemy;
            }else{
              tasks[index].type = eTask.ignoreFriend;
            }

            // Protected fleets override the type chosen above.
            if (ProtectFleet.Contains(f.GetID())){
              tasks[index].type = eTask.protectFriend;
            }

            tasks[index].eType = Task.GetEqType(ShipsManager.GetShipID(newSquadron[j].prefab.name)); 
            tasks[index].num = newSquadron[j].GetStartCount();
            tasks[index].squadron = newSquadron[j];
            tasks[index].squadron.radioMsg = eRadio.Squadron_New_Ships_Approaching;
            index++;
          }
        }
      }
    }

    public static void SpawnObjects(){
        if (tasks != null) {
            foreach (Task task in tasks) {
                if (task != null) {
                    task.Reset();
                }
            }
        }
    }
}
