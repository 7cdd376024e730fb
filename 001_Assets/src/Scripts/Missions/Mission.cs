/*
 * Runs a battle scene's mission. Start builds the world, picks the location prefab from the player
 * fleet's position, has MissionGenerator build the tasks and spawn the squadrons, then spawns the
 * player's planes. When any destroyEnemy task exists, Update polls Evaluate every two seconds and
 * refreshes the target-count HUD about once a second. A failed result leads to MissionFailed,
 * which shows the failure reason and clicks the fail button; a completed result leads to
 * EndMission, which updates the fleets and saves the player. Static members let other code count
 * targets and trigger game over through instance.
 */
using UnityEngine;
using System.Collections;

public class Mission : MonoBehaviour {
    public TextMesh goalText;
    public TextMesh failText;
    public GameObject failButton;
    public GameObject hiddenUIWindow;
    public IAPShopWindow iapShopWindow;
    public MUI_click_ShowHideObjects allWIndowsHide;
    public static Mission instance;
    public bool primaryCompleted = false;
    /// <summary>
    /// Copied from MissionGenerator.tasks in Start; every static query below reads this array and
    /// skips null slots.
    /// </summary>
    public static Task[] tasks;
    /// <summary>
    /// Static so that PrepareGameOver can set it without the instance; Awake resets it for each
    /// scene. Once it is set, Idle stops evaluating and ShowObjectives stops updating.
    /// </summary>
    private static bool gameOver = false;
    private bool stopObjectives = false;

    public static bool startFromHangar = false;
    /// <summary>
    /// True when the location enum value is below 20; it selects the light HUD text colours.
    /// </summary>
    private bool inSpace;
    public static bool hasAtmosphere = false;

    /// <summary>
    /// Cached target count. -1 means it has not been counted yet, so IsAnyEnemyAlive counts on
    /// first use; HideObjectives and ShowObjectives refresh it.
    /// </summary>
    private static int objectiveEnemies = -1;
    /// <summary>
    /// Set in Start only for missions with a destroyEnemy task; it gates all of Update and is
    /// cleared once the mission is decided.
    /// </summary>
    private bool runIdle = false;
    /// <summary>
    /// Absolute Time.time deadlines; each handler pushes its own deadline forward when it runs.
    /// </summary>
    private float idleTime = 0.0f;
    private float showObjectiveTime = 0.0f;

    /// <summary>
    /// Failure text from the first failed task; Evaluate fills it and MissionFailed shows it.
    /// </summary>
    private string reason = "";

    /// <summary>
    /// Counts the planes spawned through SpawnPlayerPlane; it is reset at each run of
    /// SpawnPlayerPlanes.
    /// </summary>
    private int  playerPlanesCount = 0;


    /// <summary>
    /// Resets the static state so that values from the previous scene do not carry over, and sets
    /// instance before any Start can reach the statics.
    /// </summary>
    public void Awake(){
        gameOver = false;
        instance = this;

        primaryCompleted  = false;
        HideObjectives();
        objectiveEnemies  = -1;
    }

    /// <summary>
    /// Coroutine. Tasks exist only after GenerateSquadronsFromFleets, and SpawnObjects resets them
    /// before the two frame waits below.
    /// </summary>
    public IEnumerator Start(){
        objectiveEnemies = -1;
        SpaceMap.BuildWorld();
        SpaceMap.OrbitPlanets();
        LogicManager.StepLogic();
        GroundStation.Reset();
        Fleet playerFleet = FleetManager.GetPlayerFleet();
        SpaceLocation currentLoc = null;
        // With no fleet or an empty location ID, the location is found from the player's space
        // position instead.
        if (playerFleet != null  &&  playerFleet.GetSpaceLocationID(false) != ""){
            currentLoc= SpaceMap.GetCurrentStarSystem().GetLocation(playerFleet.GetSpaceLocationID(false));
        }
        eLocation loc = eLocation.space;
        if (currentLoc != null){
            loc= currentLoc.location;
        }
        else{
            // Looks for the nearest location within 50000 units; when there is none, only the
            // asteroid belt test decides between asteroidsField and space.
            currentLoc = SpaceMap.GetCurrentStarSystem().GetLocationInRange(Player.spacePosition, 50000f, false);
            if (currentLoc == null){
                if (SpaceMap.GetCurrentStarSystem().IsPositionInAsteroidsBelt(Player.spacePosition)){
                    loc = eLocation.asteroidsField;
                } else{
                    loc = eLocation.space;
                }
            }
            else{
                // The distance to the found location picks the band: below 50 gives orbit, below
                // 100 hi_orbit, below 400 space_close. For example, a distance of 75 gives
                // hi_orbit. A wormhole counts as open space at any distance.
                Vector3 posDiff = Player.spacePosition - currentLoc.GetSpacePosition();
                float dst = posDiff.magnitude;
                if (currentLoc.IsWormhole){
                    loc = eLocation.space;
                }
                else if (dst < 50f){
                    loc = eLocation.orbit;
                }
                else if (dst < 100f){
                    loc = eLocation.hi_orbit;
                }
                else if (dst < 400f){
                    loc = eLocation.space_close;
                }
                else if (SpaceMap.GetCurrentStarSystem().IsPositionInAsteroidsBelt(Player.spacePosition)){
                    loc = eLocation.asteroidsField;
                } else{
                    loc = eLocation.space;
                }
            }
        }
        // Atmosphere comes from whichever location was resolved, by ID or by range, even when loc
        // ended up as space.
        if (currentLoc != null){
            hasAtmosphere = currentLoc.HasAtmosphere();
        } else{
            hasAtmosphere = false;
        }

        inSpace = (int) loc < 20;


        // Seeds Random with the sum of the fleet ID's character codes (for example "AB" gives
        // 65+66=131), so random calls during setup repeat for the same station fleet. The
        // clock-based reseed further down restores variety.
        if (playerFleet != null  &&  playerFleet.GetFleetType() == eFleetType.station_G){
            string IDs = playerFleet.GetID();
            int   seed = 0;
            foreach (var item in IDs){
                seed = seed + item;
            }

            UnityEngine.Random.InitState(seed);
        }


        // A missing prefab only logs an error, and the setup continues.
        GameObject locationPrefab = Location.GetLocationPrefab(loc);
        if (locationPrefab != null){
            Instantiate(locationPrefab, Vector3.zero, Quaternion.identity);
        }
        else{
            Debug.LogError("######  NOT FOUND! locationPrefab for: " + loc.ToString());
        }


        SoundManager.Init();


        // Creates the tasks; the array is shared by reference, and SpawnObjects then calls Reset
        // on every task.
        MissionGenerator.GenerateSquadronsFromFleets();
        tasks = MissionGenerator.tasks;
        MissionGenerator.SpawnObjects();


        // Two frames let the spawned objects run their Awake and Start before the base check and
        // the plane spawning.
        yield return null;
        yield return null;


        // In the base, no planes are spawned and no objectives run; only the random reseed is
        // done.
        if (Player.IsInBase()){
            yield return new WaitForSeconds(1.0f);
            // Reseeds from the clock plus a value drawn from the current sequence, replacing the
            // fixed station seed.
            UnityEngine.Random.InitState((int) System.DateTime.Now.Ticks + UnityEngine.Random.Range(0, 1000000));
            yield break;
        }


        ShowQuestLog();

        // Runs alongside Start; the planes are handed to PlayerSquadron one frame later.
        StartCoroutine(SpawnPlayerPlanes());
        yield return null;


        // Only missions with at least one destroyEnemy task get evaluated: the first Evaluate runs
        // after 5 s and the first HUD refresh after 2 s.
        if (tasks != null  &&  tasks.Length > 0){
            bool missionIsInvasion = false;
            foreach (Task task in tasks){
                if (task != null  &&  task.type == eTask.destroyEnemy){
                    missionIsInvasion = true;
                    break;
                }
            }
            if (missionIsInvasion){
                runIdle = true;
                idleTime = Time.time + 5.0f;
                showObjectiveTime = Time.time + 2.0f;
                InitObjectives();
            }
        }

        yield return new WaitForSeconds(1.0f);
        UnityEngine.Random.InitState((int) System.DateTime.Now.Ticks + UnityEngine.Random.Range(0, 1000000));
    }


    /// <summary>
    /// Places every ship with state 1 in a row, putting plane n at exitVector + shiftVector * n.
    /// With the defaults, the third plane (n=2) lands at (200, 540, -1500). The default plane is
    /// spawned first so it takes slot 0, and the rest follow in array order.
    /// </summary>
    private IEnumerator SpawnPlayerPlanes()
    {
      ////////////////////////
      // Rozhodnutie, kde budú spawnuté lietadlá hráča - v prípade, že startujem z hangáru, tak pri hangári
        playerPlanesCount = 0;
        Vector3   exitVector    = new Vector3(0.0f, 500.0f, -1500.0f);
        Transform t             = null;

      float       exitHeading   = 0.0f;
      Vector3     shiftVector   = new Vector3(100.0f, 20.0f, 0.0f);

      // When starting from the hangar, the docking exit transform replaces the defaults: the row
      // spreads along its right axis 100 units apart and 20 units up, and the planes face its yaw.
      if (startFromHangar){
        t = DockingTrigger.GetExitVector();
      }

      if (t != null)
      {
        Debug.Log("exitVector " + t.position);
        exitVector    = t.position;
        shiftVector   = t.right * 100.0f;
        shiftVector.y = 20.0f;
        exitHeading   = t.eulerAngles.y;
      }

      ////////////////////////
      //Instantiovanie a naplnenie PlaneBodys pre vsetky aktivovane lietadla hrača
      PlayerShip[]  allShips        = Player.GetFlyingShips();
      int           iPlane          = 0; 
      PlaneBody     playerShip      = null;
      PlayerShip    defaultPlayerShip = null;

      // Finds and spawns only the default plane, then leaves the loop.
      foreach (PlayerShip playerShipData in allShips){
        if (playerShipData.state != 1) continue;

        if (Player.GetDefaultPlane() == playerShipData){
          defaultPlayerShip = playerShipData;

          playerShip = SpawnPlayerPlane(playerShipData, exitVector + shiftVector * iPlane++, exitHeading);
          if (iPlane == 1 || Player.GetDefaultPlane() == playerShipData){
            break;
          }
        }
      }

      for (int i = 0; i < allShips.Length; i++){
        PlayerShip playerShipData = allShips[i];
        if (playerShipData.state != 1) continue;

        if (playerShipData != defaultPlayerShip){
          PlaneBody   pb = SpawnPlayerPlane(playerShipData, exitVector + shiftVector * iPlane++, exitHeading);

          // iPlane == 1 here means this is the first plane spawned, so no default plane was
          // spawned above and this plane becomes the controlled one.
          if (iPlane == 1 || Player.GetDefaultPlane() == playerShipData){
            playerShip=pb;
          }
        }
      }

      // With no active ship, the first ship in the list is spawned anyway so that the player still
      // gets a plane.
      if (iPlane < 1){
        playerShip = SpawnPlayerPlane(allShips[0], exitVector, exitHeading);
      }
      
      // Waits one frame so the spawned planes have run their Start before PlayerSquadron takes
      // control.
      yield return null;
      PlayerSquadron.SetPlane(playerShip);
    }

    /// <summary>
    /// Sets up one player plane in this order: body data and upgrades, then the hull marked as
    /// friendly and player-owned, then the component messages, registration with the squadron and
    /// finally the heading.
    /// </summary>
    private PlaneBody SpawnPlayerPlane(PlayerShip pp, Vector3 pos, float heading = 0.0f) {
      playerPlanesCount++;

      GameObject obj    = Instantiate(pp.GetPrefab(), pos, Quaternion.identity);
      PlaneBody  body   = obj.GetComponent<PlaneBody>();
      body.SetPlayerPlane(pp);
      body.ApplyUpgrades();
      pp.ApplyDataToPlaneBody(body);
      Hull     hull     = obj.GetComponent<Hull>();
      hull.party        = eParty.friend;
      hull.isPlayerShip = true;
      // SendMessage reaches every component on the root object that has a method with this name.
      obj.SendMessage("SetPlayerPlane", pp);
      obj.SendMessage("SetPlayerTeam");
      PlayerSquadron.AddPlane(body);
      obj.SendMessage("SetHeading", heading);

      return body;
    }

    
    /// <summary>
    /// The timers run only after Start has enabled runIdle, and never in the base.
    /// </summary>
    private void Update() {
        if (!runIdle) return;
        if (Player.IsInBase()) return;


        float time = Time.time;
        if (time > idleTime){
            Idle();
        }
        if (time > showObjectiveTime){
            ShowObjectives();
        }


        //Klavesove skratky
        if (Platform.editor || Platform.test_build || TestingHelper.IsTesterAccountLoggedIn()){
          if (Input.GetKeyDown(KeyCode.K)){
            OnClickTestKillAllEnemies();
          }
        }
    }


    /// <summary>
    /// Evaluates the mission every 2 s until it is decided; a decided result starts one ending
    /// coroutine and stops the polling.
    /// </summary>
    private void Idle() {
        if (gameOver){
            runIdle=false;
            return;
        }
        eTaskResult result = Evaluate();
        if (result == eTaskResult.failed){
            StartCoroutine(MissionFailed());
            runIdle = false;
            return;
        }
        if (result == eTaskResult.completed){
            StartCoroutine(EndMission());
            runIdle = false;
            return;
        }
        idleTime = Time.time + 2.0f;
    }


    /// <summary>
    /// Needs instance; sets the static flag that stops Idle and ShowObjectives.
    /// </summary>
    public static void PrepareGameOver(){
        gameOver = true;
        instance.HideObjectives();
    }

    /// <summary>
    /// Closes the hidden-UI window, sets the plane-destroyed reason and clicks the fail button.
    /// </summary>
    public static void GameOver()
    {
      instance.CancelHiddenUiMode();
      
      instance.failText.text = Trl.Get("tFailReason_PlaneDestroyed");
      instance.failButton.SendMessage("Click");
      DockingTrigger.ClearInstance();
    }




#region Hud 
    /// <summary>
    /// Skryje text objektu - len ak nie si v bazi
    /// </summary>
    public void HideObjectives(){
      if (Player.IsInBase()) return;

      // Refreshes the cached count so that IsAnyEnemyAlive stays current after the HUD stops
      // updating.
      objectiveEnemies = GetTargetsCount();
      
      goalText.text = GetScoreText();
    }

    /// <summary>
    /// Aktualizuj zobrazenie v mission stats HUD
    /// </summary>
    private string GetScoreText(){
      // Without a leaderboard there is no score, so callers prepend an empty string. Otherwise it
      // returns a bold line of the translated label and the score, ending in a newline so that
      // appended text starts on its own line.
      if (!Campaign.HasLeaderboard()){
        return "";
      }

      if (Player.finished){
          return "<b>" + Trl.Get("tCampaignFinalScore") + ": "+ Player.GetScore().ToString() + "</b>\n";
      }
      else{
          return "<b>" + Trl.Get("tScore") + ": " + Player.GetScore().ToString() + "</b>\n";
      }
    }

    public void ShowQuestLog(){
      if (Player.IsInBase()) return;

      // Light, translucent text over a dark background or in space; opaque black otherwise.
      if (Weather.IsDarkBkg() || inSpace){
        goalText.color = new UnityEngine.Color(0.8f, 0.8f, 1f, 0.7f);
      } else{
        goalText.color = new UnityEngine.Color(0f, 0f, 0f, 1f);
      }

      // QuestLog writes into goalText, so the score has to be prepended after this call.
      QuestLog.Display(goalText,true,false);
      
      if (Campaign.HasLeaderboard()){
          goalText.text = GetScoreText() + goalText.text;
      }
    }

    private void InitObjectives(){
        goalText.text = GetScoreText();
        
        if (Weather.IsDarkBkg() || inSpace){
          goalText.color = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
        } else{
          goalText.color = new UnityEngine.Color(0f, 0f, 0f, 1f);
        }
        // Lets ShowObjectives update the HUD again.
        stopObjectives = false;
    }



    /// <summary>
    /// Sums GetCount over the destroyEnemy tasks only; for example, tasks of 3 and 2 give 5.
    /// </summary>
    public static int GetTargetsCount(){
        int count=0;
        if (tasks == null) return 0;
        foreach(Task task in tasks){
            if(task != null && task.type == eTask.destroyEnemy){
                count += task.GetCount();
            }
        }
        return count;
    }



    /// <summary>
    /// Returns true as soon as one destroyEnemy task reports interceptors.
    /// </summary>
    public static bool AreInterceptorsPresent(){
        if (tasks == null) return false;

        foreach(Task task in tasks){
            if(task != null && task.type == eTask.destroyEnemy){
                if(task.GetInterceptorsCount() > 0){
                    return true;
                }
            }
        }
        return false;
    }



    public static bool IsAnyEnemyAlive(){
        if (objectiveEnemies < 0) objectiveEnemies = GetTargetsCount();
        return objectiveEnemies > 0;
    }

    /// <summary>
    /// Adds one entry per destroyEnemy task, so the same ship ID can appear more than once.
    /// </summary>
    public static System.Collections.Generic.List<eShip> GetEnemyShipsIDList(){
      System.Collections.Generic.List<eShip> list = new System.Collections.Generic.List<eShip>();

        if (tasks == null) return list;

        foreach(Task task in tasks){
            if(task != null && task.type == eTask.destroyEnemy){
              list.Add(task.GetShipID());
            }
        }

      return list;
    }

    /// <summary>
    /// Zobraz objectives
    /// </summary>
    private void ShowObjectives() {
        // Rescheduled before the early return, so this check keeps running every 1.123 s even when
        // stopped.
        showObjectiveTime=Time.time + 1.123f;

        if (stopObjectives || gameOver)
        {
          return;
        }

        if (Weather.IsDarkBkg() || inSpace){
            goalText.color = new Color(0.8f, 0.8f, 1f, 0.7f);
        } else {
            goalText.color = new Color(0f, 0f, 0f, 1f);
        }

        goalText.text=GetScoreText();
        objectiveEnemies = GetTargetsCount();
        // The text becomes the score line followed by the translated label and the target count.
        goalText.text+=Trl.Get("tEnemyTargets") + " " + objectiveEnemies;
    }
#endregion Hud 



    /// <summary>
    /// Waits 1 s, then shows the reason from Evaluate unless a scene load has already begun.
    /// </summary>
    public IEnumerator MissionFailed(){
        stopObjectives = true;
        HideObjectives();
        yield return new WaitForSeconds(1.0f);

        if (MUI_click_LoadScene_Fade.IsLoading()){
            yield break;
        }

        CancelHiddenUiMode();
      
        failText.text = reason;
        failButton.SendMessage("Click");
    }
    
    
    /// <summary>
    /// Does nothing when no Mission exists in the scene.
    /// </summary>
    public static void UpdateQuestLog(){
        if (instance){
            instance.ShowQuestLog();
        }
    }
    
    
    
    /// <summary>
    /// Stops the HUD, writes the battle results back to the fleets and the squadron's ammo and HP,
    /// then steps the logic, refreshes the quest log and saves. Player.Save comes last so that the
    /// saved data includes those updates. Skipped while a scene is loading.
    /// </summary>
    private IEnumerator EndMission()
    {
      Debug.Log("EndMission()");
      if (MUI_click_LoadScene_Fade.IsLoading())
      {
        yield break;
      }

      HideObjectives();

      stopObjectives = true;

      FleetManager.UpdateFleetsAfterBattle();

      PlayerSquadron.SaveAmmoAndHP();

      CancelHiddenUiMode();




      MUI_Sound.Play(2);
      MusicManager2.PlayFade(eMusic.ambient);
      LogicManager.StepLogic();
      ShowQuestLog();

      DevLog.Log("Game: EndMission->Save");
      Player.Save();

      yield break;
    }

    /// <summary>
    /// Condition callback that always reports true.
    /// </summary>
    public void Condition_IsBaseGoldReward(ShowWhenScriptConditionResult result){
        result.ret = true;
    }
    
    /// <summary>
    /// The first pass fails the mission on any failed task and stores its reason. The second pass
    /// keeps the mission running while any destroyEnemy task is still at none. Otherwise the result
    /// is completed, so tasks of other types only need not to fail. A null first slot returns none.
    /// </summary>
    public eTaskResult Evaluate(){
        if (tasks[0] == null) return eTaskResult.none;

        for (int i = 0; i < tasks.Length; i++){
            if (tasks[i] == null) continue;
            eTaskResult taskResult = tasks[i].GetResult(true); // true = môže zobraziť failed - keďže chce zobraziť reason
            if (taskResult == eTaskResult.failed){
                reason = tasks[i].GetReason();
                return eTaskResult.failed;
            }
        }

        // Následne eTask.destroyEnemy
        for (int i = 0; i < tasks.Length; i++){
            if (tasks[i]==null) continue;
            if (tasks[i].type == eTask.destroyEnemy && tasks[i].GetResult(false) == eTaskResult.none){
                return eTaskResult.none;
            }
        }

      return eTaskResult.completed;
    }

  /// <summary>
  /// Deactivates the hidden-UI window only when it is assigned and active.
  /// </summary>
  private void CancelHiddenUiMode()
  {
    if (hiddenUIWindow != null)
    {
      if (hiddenUIWindow.activeSelf)
      {
        hiddenUIWindow.SetActive(false);
      }
    }
  }

  private void OnClickTestKillAllEnemies()
  {
    if (TestingHelper.instance != null)
    {
      TestingHelper.instance.KillEnemies();
    }
  }

  /// <summary>
  /// Makes the same call as the K shortcut.
  /// </summary>
  private void OnClickTestKillTaskEnemies(){
      if (TestingHelper.instance != null){
          TestingHelper.instance.KillEnemies();
      }
  }
}
