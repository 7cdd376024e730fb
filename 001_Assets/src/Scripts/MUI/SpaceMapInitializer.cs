/*
 * Each time the component is enabled, rebuilds the map of the current star system under a new
 * "Planets" object, replacing any it made before. The sun and every location with an icon are
 * cloned from the template objects, with rings, orbit circles and asteroid belts added as needed.
 * Materials are loaded from Resources by icon or ring name. At the end the templates are hidden
 * again, and wormhole links are shown on UniverseStarmap only for wormholes the player has jumped
 * or while the logic editor is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpaceMapInitializer : MonoBehaviour{
 public GameObject iconGO;
 public GameObject ring;
 public GameObject orbit;
 public GameObject belt;
 private GameObject parent;
 public const float BELT_WIDTH = 1.2f;

 void OnEnable(){
  List<SpaceLocation> locations = SpaceMap.GetCurrentStarSystem().loc;
  // The template is hidden before the null check, so a system without locations shows nothing
  // besides the empty parent.
  iconGO.SetActive( false );
  if( parent != null ) Destroy( parent );
  parent = new GameObject();
  parent.name = "Planets";
  parent.transform.parent = iconGO.transform.parent;
  parent.transform.localPosition = Vector3.zero;
  parent.transform.localScale = new Vector3(1,1,1);

  if( locations == null ) return;
  // Templates are turned on so their clones start active, and they are turned off again at the
  // end.
  iconGO.SetActive( true );
  orbit.SetActive( true );
  ring.SetActive( true );
  GameObject go;
   go = Instantiate(iconGO);
   go.transform.parent = parent.transform;
   go.transform.localScale *= SpaceMap.GetCurrentStarSystem().GetScale()*MUI_data.scale;
   go.transform.localPosition = Vector3.zero;

   Material m = Resources.Load( "Planets/planet_sun" ) as Material;
   if( m != null )
    go.GetComponent<Renderer>().material = m;
   Transform tr = go.transform.GetChild(0);
   TextMesh tm = tr.GetComponent<TextMesh>();
   tm.text = SpaceMap.GetCurrentStarSystem().GetMyName();
   // Dividing by the icon's scale keeps the label at the same size whatever the planet's scale.
   tr.localScale /= go.transform.localScale.x;
  
  foreach( SpaceLocation sl in locations ){ 
   if( sl.location == eLocation.asteroidsBelt ){
    go = Instantiate(belt);
    go.transform.parent = parent.transform;
    go.transform.localPosition = Vector3.zero;
    RingsCreator2 rc2 = go.GetComponent<RingsCreator2>();
    // The belt is 1.2 map units wide and centred on the belt's distance: distance 3000 gives radii
    // 5.4 to 6.6.
    rc2.innerRadius = sl.distance/500f -0.6f;
    rc2.outerRadius = rc2.innerRadius + 1.2f;
    rc2.Init();
    continue;
   }
   if( sl.icon == eSpaceLocationIcon.none ) continue;
   if(( sl.icon == eSpaceLocationIcon.wormhole ) && !SpaceMap.CanShowWormholes() ) continue;

   go = Instantiate(iconGO);
   go.name = sl.icon.ToString();
   go.transform.parent = parent.transform;
   m = Resources.Load( "Planets/planet_" + sl.icon.ToString() ) as Material;
   if( m != null )
    go.GetComponent<Renderer>().material = m;
  
   go.transform.localScale = new Vector3(1,1,1)*0.5f*sl.scale;
   go.transform.localPosition = sl.GetMapPosition();
   
   tr = go.transform.GetChild(0);
   tm = tr.GetComponent<TextMesh>();
   tm.text = SpaceLocationUtility.GetLabel( sl );
   tr.localScale /= go.transform.localScale.x;

   if( sl.HasRing() ){
    go = Instantiate(ring);
    go.transform.parent = parent.transform;
    go.transform.localScale *= 0.5f*sl.scale;
    go.transform.localPosition = sl.GetMapPosition();
    
    m = Resources.Load( "Planets/planet_rings_" + sl.GetRing().ToString() ) as Material;
    if( m != null ){
     Renderer r = go.GetComponent<Renderer>();
     r.material = m;
     // Random rings get their material adjusted, are tilted and moved back by 2, and get a
     // procedural ring mesh with radii 0.5 to 0.65 in the ring's local units.
     if( sl.GetRing() == eRing.random ){
      UniverseCreator.UpdateRingMaterial( sl, r.material );
      go.transform.localEulerAngles = new Vector3(0,30,-40);
      go.transform.localPosition += new Vector3(0,0,2);
      RingsCreator2 rc2 = go.AddComponent<RingsCreator2>();
      rc2.innerRadius = 0.5f;
      rc2.outerRadius = 0.65f;
      rc2.segments = 32;
      rc2.Init();
     }
    }
   }

   if( sl.orbit ){
    go = Instantiate(orbit);
    go.transform.parent = parent.transform;
    go.transform.localPosition = Vector3.zero;
    RingsCreator rc = go.GetComponent<RingsCreator>();
    // The orbit line is 0.04 map units wide, centred on distance/SCALE.
    rc.innerRadius = -0.02f+ sl.distance/SpaceMap.SCALE;
    rc.outerRadius = rc.innerRadius + 0.04f;
    rc.Init();
   }
  }
  iconGO.SetActive( false );
  orbit.SetActive( false );
  ring.SetActive( false );
  UpdateWormholeConnestions();
 }
 void UpdateWormholeConnestions(){
  List<Wormhole> wormholesAll = SpaceMap.GetWormholesList();
  bool isEdit = LogicEditorManager.IsValid();

  for( int i=0; i<wormholesAll.Count; i++ )
   UniverseStarmap.SetWormholeVisible( wormholesAll[i], ( JumpedWormholes.Has(wormholesAll[i])|isEdit ) );

  UniverseStarmap.Repaint();
 }
}
