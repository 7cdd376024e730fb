/*
 * Models star systems as lists of locations placed by distance and angle around the star,
 * wormholes that link pairs of systems, and the set of wormholes the player has already used.
 * SpaceMap holds the static system and wormhole lists, which BuildWorld fills through LogicManager
 * when they are empty, and converts between space coordinates and the flattened map used by the
 * UI. OrbitPlanets moves the current system's locations along their orbits by the player time
 * passed since its last run. JumpedWormholes saves only the system pairs of used wormholes as '$'
 * and '|'-separated text.
 */
using UnityEngine;
using System.Collections.Generic;

/*---------------------
 * SpaceLocation
 */
public class SpaceLocation{
 public string id;
 public eSpaceLocationIcon icon;
 /// <summary>
 /// Despite the initializer, the constructor overwrites this with iscale.
 /// </summary>
 public readonly float scale = 1;
 public eLocation location;
 public float distance;
 public float angle;
 private eRing ring;
 public bool orbit;
 private Vector3 position;
 public bool IsWormhole{ get{ return icon == eSpaceLocationIcon.wormhole; } }
 public SpaceLocation(string lID, float idistance, float angleInDeg, eSpaceLocationIcon iicon, float iscale, eLocation loc, bool or = false){
  id = lID;  
  distance = idistance;
  // The angle is kept in radians, and the position lies on a circle in the XY plane: 90° at
  // distance 1000 gives about (0, 1000, 0).
  angle = (Mathf.PI/180f) * angleInDeg;
  position = new Vector3( Mathf.Cos(angle), Mathf.Sin(angle), 0f)*distance;
  icon = iicon;
  scale = iscale;
  location = loc;
  orbit = or;
 }
 public bool Accesible(){
  return (location != eLocation.asteroidsBelt && location != eLocation.none);
 }
 public void Orbit(float speed){
  angle += speed;
  position = new Vector3( Mathf.Cos(angle), Mathf.Sin(angle), 0f)*distance;
 }
 public void AddRing(eRing r){ ring = r; }
 public Vector3 GetMapPosition(){
  return SpaceMap.Space2Map(position);
 }
 public Vector3 GetSpacePosition(){
  return position;
 }
 
 public bool HasAtmosphere(){
  if( location == eLocation.surface_mercury ) return false;
  // This relies on eLocation ordering: every value from surface_aqua upward has an atmosphere
  // except surface_mercury.
  return ( location >= eLocation.surface_aqua );
 }
 public bool HasSurface(){
  // Two enum ranges count as having a surface: surface_aqua up to but not including cloud_red, and
  // station_earth through terraform_desert.
  return ((location >= eLocation.surface_aqua) && (location < eLocation.cloud_red)) || ((location >= eLocation.station_earth) && (location <= eLocation.terraform_desert)); 
 }
 public bool IsCloud(){ return (location >= eLocation.cloud_red); }
 public bool HasRing(){ return ring > eRing.none; } 
 public eRing GetRing(){ return ring; }
}
/*---------------------
 * Wormhole
 */
public class Wormhole{
 public string system_A_ID;
 public string system_B_ID;
 public string location_A_ID;
 public string location_B_ID;
 public Wormhole( string sA, string sB, string lA, string lB ){
  system_A_ID = sA;  system_B_ID = sB;
  location_A_ID = lA;  location_B_ID = lB;
 }
}
/*---------------------
 * JumpedWormholes
 */
public class JumpedWormholes{
 /// <summary>
 /// Created by Reset or LoadFromString; both Add overloads write to it directly.
 /// </summary>
 static List<WormholeShort> wormholes;

 /// <summary>
 /// Only the two system ids are stored, and IsEqual compares them in A-then-B order.
 /// </summary>
 class WormholeShort{
  public string system_A_ID;
  public string system_B_ID;
  public WormholeShort( string save ){ LoadFromString(save); }
  public WormholeShort( Wormhole w ){
   system_A_ID = w.system_A_ID;  
   system_B_ID = w.system_B_ID;
  }
  public string GetSaveString(){
   return system_A_ID + "$" + system_B_ID;
  }
  void LoadFromString( string str ){
   string[] s = str.Split( '$' );
   system_A_ID = s[0];  system_B_ID = s[1];
  }
  public bool IsEqual( Wormhole w ){
   return ( system_A_ID == w.system_A_ID && system_B_ID == w.system_B_ID );
  }
 };

 static public void Add( string fleetID ){
  Debug.Log( "<color=green>New wormhole try activate </color>");
  Fleet f = FleetManager.GetFleetByID( fleetID );
  if( f == null ) return;
  string locID = f.GetSpaceLocationID( false );
  // An empty id means the fleet is at no location, so nothing is recorded.
  if( locID == "" ) return;
  Wormhole w = SpaceMap.GetWormhole( SpaceMap.GetCurrentStarSystem().id, locID );
  if( Has(w) ) return;
  wormholes .Add ( new WormholeShort( w ) );
  Debug.Log( "<color=green>New wormhole activated</color>");
 }
 static public bool Add( Wormhole wo ){
  if( Has( wo ) ) return false;
  wormholes .Add ( new WormholeShort( wo ) );
  return true;
 }
 static public bool WasAnyWormholeJumped(){
  if( wormholes == null ) return false;
  return (wormholes.Count > 0);
 }
 static public bool Has( Wormhole wo ){
  // Because of this, in the editor both Add overloads treat every wormhole as already present and
  // record nothing.
  if( LogicEditorManager.IsValid() ) return true;//cannot put any wormholes in editor
  if( wormholes == null ) return false;
   foreach( WormholeShort ws in wormholes )
    if( ws.IsEqual( wo ) ) return true;
  return false;
 } 
 static public void Reset(){
  if( wormholes == null )
   wormholes = new List<WormholeShort>();
  else
   wormholes.Clear();
 }

 static public string GetSaveString(){
  // Each pair is written as "A$B|", so the text ends with '|'.
  if( wormholes == null || wormholes.Count < 1 ) return "";
  string ret = "";
  foreach( WormholeShort ws in wormholes )
   ret += ws.GetSaveString() + "|";
  return ret;
 }
 static public void LoadFromString( string str ){
  Reset();
  string[] s = str.Split( '|' );
  // Text without any '|' holds no complete pair. The loop stops before the empty element after the
  // last '|'.
  if( s.Length < 2 ) return;
  for( int i=0; i<s.Length-1; i++)
   wormholes .Add ( new WormholeShort( s[i] ) );
 }
}

/*---------------------
 * StarSystem
 */
public class StarSystem{
 public string id;
 string myName;
 private float scale = 1;
 Color starColor;
 Vector3 position;
 float farOrbit;
 public GameObject gameObject;
 public List<SpaceLocation> loc;
 public List<Fleet> fleets = new List<Fleet>();

 public float GetScale(){ return scale; }
 public string GetMyName(){ return Trl.Get( myName ); }
 public Color GetColor(){ return starColor; }
 public Vector3 GetPosition(){ return position; }
 public float GetFarObitDistance(){ return farOrbit; }

 public StarSystem( string sid, string n, float iscale, Color sunColor, Vector3 pos, float farOrbitDistance ){
  id = sid;
  myName = n;
  scale = iscale;
  starColor = sunColor;
  position = pos;
  farOrbit = farOrbitDistance;
 }
 public void AddSpaceLocation( SpaceLocation sl ){
  if( loc == null ) loc = new List<SpaceLocation>();
  loc.Add( sl );
 }
 public SpaceLocation GetLocation( string id ){
  if( loc == null || id == "" ) return null;
  foreach( SpaceLocation sl in loc )
   if( sl.id == id ) return sl;
  return null;
 }

 /// <summary>
 /// Matches a location whose id is exactly maxLength characters long and equals the first maxLength
 /// characters of id; for example, maxLength 2 matches the two-character ids that begin id. It
 /// scans from the end, so the last-added match wins, and id must be at least maxLength long.
 /// </summary>
 public SpaceLocation GetLocation( string id, int maxLength ){ 
  for( int i=loc.Count-1; i>=0; i-- ){
   string lid = loc[i].id;
   if( lid.Length != maxLength ) continue;
   bool eq = true;
   for(int j=0; j<maxLength; j++)
    if( id[j] != lid[j] ) eq = false;
   
   if( eq ) return loc[i];
  }
  return null;
 }

 /// <summary>
 /// Picks the nearest location that has an icon and is accessible (unless allowAll is set), then
 /// returns null if even that one is farther than range.
 /// </summary>
 public SpaceLocation GetLocationInRange( Vector3 pos, float range = 10f, bool allowAll = false ){
  if( loc == null )  return null;
  float minDist = 10000000f;
  SpaceLocation retSl=null;
  foreach( SpaceLocation sl in loc ){
   if( !allowAll && (sl.icon == eSpaceLocationIcon.none || sl.Accesible() == false )) continue;
   float d = (pos - sl.GetSpacePosition()).magnitude;
   if( d < minDist ){ minDist = d; retSl=sl; }
  }
  if( minDist > range ) return null;
  return retSl;
 }

 public bool IsPositionInAsteroidsBelt( Vector3 pos ){
  float d=pos.magnitude;
  foreach( SpaceLocation sl in loc ){
    if( sl.location != eLocation.asteroidsBelt ) continue;
    // A position counts as in a belt when its distance from the star is within 0.98*SCALE = 490
    // units of the belt's radius.
    if( Mathf.Abs(sl.distance - d) < 0.98f*SpaceMap.SCALE ) return true;
  }
  return false;
 }

 /// <summary>
 /// Returns the first orbiting location with no eLocation whose distance is within SCALE (500) of
 /// the given distance.
 /// </summary>
 SpaceLocation FindNearestPlanet( float distance, float angle ){
  foreach( SpaceLocation sl in loc ){
    if( sl.location != eLocation.none ) continue;
    if( sl.orbit == false ) continue;
    if( Mathf.Abs( sl.distance - distance ) > SpaceMap.SCALE ) continue;
    return sl;
  }
  return null;
 }
  
 public void OrbitPlanets( int time ){
  foreach( SpaceLocation sl in loc ){
   if( sl.location == eLocation.asteroidsBelt ) continue;
   if( sl.IsWormhole ) continue;
   SpaceLocation planet = null;
   // Orbiting locations with no eLocation are moved by their own speed. Other locations use the
   // speed of a planet at about the same distance, so they keep moving alongside it.
   if( sl.location == eLocation.none && sl.orbit ){ planet = sl; }
   else{ planet = FindNearestPlanet( sl.distance, sl.angle ); }
   if( planet == null ) continue;
   // Speed falls with distance as 1/sqrt(r³), with r in thousands of units: at distance 1000 and
   // time 24, orbitSpeed = 1*24*0.08/24 = 0.08 radians, and at 4000 it is 1/8 of that, 0.01.
   float orbitTime = planet.distance/1000f;
    orbitTime = 1f/Mathf.Sqrt( orbitTime*orbitTime*orbitTime );
    float orbitSpeed = orbitTime*time*0.08f/24f;
    sl.Orbit( orbitSpeed );

  }
 }
}
/*---------------------
 * SpaceMap
 */
class SpaceMap{
 public const float SCALE = 500f;
 public const float SCALE_INV = 1f/SCALE;

 static bool showWormholes = true;
 static int lastOrbitTime=0;

 static List<StarSystem> starSystem;
 static List<Wormhole> wormhole;
 public static string defaultStarSystemID;

 public static void SetDefaultStarSystem( string id ){ defaultStarSystemID = id; }
 
 public static StarSystem GetDefaultStarSystem(){ return GetStarSystem( defaultStarSystemID ); }
 public static StarSystem GetCurrentStarSystem(){ return GetStarSystem( Player.currentStarSystemID ); } 

 public static void ShowWormholes() { showWormholes = true; }
 public static bool CanShowWormholes(){ return showWormholes; }  
 public static void HideWormholes() { showWormholes = false; }
 //-------------
 public static void Reset(){
  starSystem = null;
  wormhole = null;
  showWormholes = true; 
 }

 public static void BuildWorld(){
  // Skipped once the systems exist; Reset clears them so the next call builds the world again.
  if( starSystem != null ) return;
  LogicManager.BuildWorld();
  lastOrbitTime = 0;
 }
 public static Vector3 Map2Space( Vector3 v ){
  v.x *= SCALE;
  // The map squashes y by 0.6 on top of the 1/SCALE factor, so space (1000, 500) maps to (2, 0.6);
  // Space2Map is the inverse.
  v.y *= SCALE/0.6f;
  return v;
 }

 public static Vector3 Space2Map( Vector3 v ){
  v.x *= SCALE_INV;
  v.y *= SCALE_INV*0.6f;
  return v;
 }
 public static void AddStarSystem( StarSystem ss ){
  if( starSystem == null ) starSystem = new List<StarSystem>();
  starSystem.Add( ss );
 }
 public static void AddWormhole( Wormhole w ){
  if( wormhole == null ) wormhole = new List<Wormhole>();
  wormhole.Add( w );
 }
 public static List<Wormhole> GetWormholesList(){ return wormhole; }
 public static Wormhole GetWormhole( string ssID, Vector3 spacePosition ){
  if( wormhole == null ) return null;
  foreach( Wormhole w in wormhole ){
   if( w.system_A_ID == ssID ){
    // A wormhole matches when its location on this system's side lies within 5 units of
    // spacePosition.
    if( (GetStarSystem(ssID).GetLocation( w.location_A_ID ).GetSpacePosition() -spacePosition).magnitude < 5f ){
     return w;
    }
   }
   if( w.system_B_ID == ssID ){
    if( (GetStarSystem(ssID).GetLocation( w.location_B_ID ).GetSpacePosition() -spacePosition).magnitude < 5f ){
     return w;
    }
   }
  }  
  return null;
 }

 public static Wormhole GetWormhole( string ssID, string locID ){
  if( wormhole == null ) return null;
  foreach( Wormhole w in wormhole ){
   if( w.system_A_ID == ssID && locID == w.location_A_ID ){
    return w;
   }
   if( w.system_B_ID == ssID && locID == w.location_B_ID ){
    return w;
   }
  }  

  return null;
 }

 public static Wormhole GetWormholeBetween( string ssFrom, string ssTo ){
  if( wormhole == null ) return null;
  foreach( Wormhole w in wormhole ){
   if( w.system_A_ID == ssFrom && w.system_B_ID == ssTo ){ return w; }
   // Either direction matches, so the order of the two ids does not matter.
   if( w.system_A_ID == ssTo && w.system_B_ID == ssFrom ){ return w; }
  }
  return null;
 } 
 
 public static void GetNeighbourStars( string ssID, List<StarSystem> ret ){
  ret.Clear();
  if( wormhole == null ) return;
  // Adds one entry for each wormhole touching ssID, so two wormholes joining the same pair add
  // that neighbour twice.
  foreach( Wormhole w in wormhole ){
   if( w.system_A_ID == ssID ){ ret.Add( GetStarSystem( w.system_B_ID ) ); }
   if( w.system_B_ID == ssID ){ ret.Add( GetStarSystem( w.system_A_ID ) ); }
  }  
  
 }

 public static byte StarIdFromString( string ssID ){ 
  // The first character is ignored: a two-character id gives its second character as a digit, and
  // any other id gives characters 1 and 2 as a two-digit number, so "12" there yields 12.
  if( ssID.Length == 2 ) return (byte)(ssID[1] - '0');
  return (byte)((ssID[1] - '0')*10 + ssID[2]-'0');
 }
 public static byte PlanetIdFromString( string locId ){ 
  return (byte)(locId[1] - '0');
 }
  
 public static StarSystem GetStarSystem( string ssID ){
  // Needs the systems to have been added first, since the list is null after Reset.
  foreach( StarSystem ss in starSystem )
   if( ss.id == ssID ) return ss;


  return null;
 }  
 public static List<StarSystem> GetStarSystemsList(){ return starSystem; } 

 public static void OrbitPlanets(){
  // Orbits move only in whole units of player time, and all the time since the last run is applied
  // in one step: going from time 0 to 3 passes 3, then lastOrbitTime becomes 3.
  if( (Player.GetTime() - lastOrbitTime) < 1 ) return;
  StarSystem ss = GetCurrentStarSystem();
  if( ss == null ) return;
  ss.OrbitPlanets( Player.GetTime() - lastOrbitTime );
  lastOrbitTime = Player.GetTime();
 }
}
