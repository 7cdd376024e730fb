/*
 * Keeps ware stocks and ship-shop stock for each id in static lists and turns them into save
 * strings and back. Shop wraps a Warehouse of counts indexed by eWare. ShipShop keeps a list of
 * ships given one by one, plus two flags that add every premium or non-premium ship prefab the
 * first time the list is read. ShopManager finds or creates shops by id, falls back to one shared
 * temporary Shop for unknown ids, and writes all records as '|'-separated fields whose own fields
 * are '@'-separated.
 */
using UnityEngine;
using System.Collections.Generic;

/*-------------
 * Warehouse
 */
public class Warehouse{
 /// <summary>
 /// One count per eWare value, indexed by the enum cast to int; calls with an index past the end
 /// are ignored by the accessors below.
 /// </summary>
 int[] ware;
 public Warehouse(){
  ware = new int[ (int)eWare.num ];
  for( int i=ware.Length-1; i>=0; i-- ) ware[i] = 0;
 }
 public int GetNum( eWare w ){ if( ware == null || ware.Length <= (int)w ) return 0; return ware[(int)w]; }
 /// <summary>
 /// The result is clamped at zero, so a stock of 3 with amount -5 becomes 0 rather than -2.
 /// </summary>
 public void Add( eWare w, int amount ){ if( ware == null || ware.Length <= (int)w ) return; ware[(int)w] = System.Math.Max( 0, ware[(int)w] + amount ); }
 public void Set( eWare w, int amount ){ if( ware == null || ware.Length <= (int)w ) return; ware[(int)w] = System.Math.Max( 0, amount ); }
 public int GetAllWaresNum(){
  int ret = 0;
  for( int i=0; i<(int)eWare.num; i++ )
   ret += ware[i];
  return ret;
 }
 public string GetSaveString(){
  string ret = "";
  // Every count is followed by '@', so splitting the result gives one trailing empty element that
  // LoadFromString leaves out.
  foreach( int i in ware ) ret += i + "@";
  return ret;
 }
 public void LoadFromString( string s, int skip ){
  string[] split = s.Split( '@' ); 
  // j keeps the loop inside both the array and the split data: for "id@2@5@" with skip 1, split
  // has 4 parts and j = min(num, 4-1-1) = 2, so two counts are read and the rest stay zero.
  for( int i=0, j=System.Math.Min( (int)eWare.num, split.Length-1-skip ); i<j; i++ )
   ware[i] = int.Parse( split[i+skip] );
 }
}
/*-------------
 * Shop
 */
public class Shop{
 /// <summary>
 /// GetShop and AddShop compare this against the requested id, and it is written first in the save
 /// string.
 /// </summary>
 public string fleetIDorMaxCapacity;
 Warehouse warehouse;

 public Shop( string id, bool fromLoad ){
  warehouse = new Warehouse();
  if( fromLoad ) LoadFromString( id );
  else fleetIDorMaxCapacity = id;
 }
 public int GetAllWaresNum(){ return warehouse.GetAllWaresNum(); }
 public int GetNum( eWare w ){ return warehouse.GetNum( w ); }
 public void Add( eWare w, int amount ){ warehouse.Add( w, amount ); }
 public void Set( eWare w, int amount ){ warehouse.Set( w, amount ); }

 public string GetSaveString(){
  return fleetIDorMaxCapacity + "@" + warehouse.GetSaveString();
 }
 public void LoadFromString( string s ){
  string[] split = s.Split( '@' ); 
  fleetIDorMaxCapacity = split[0];
  // The whole string is passed with skip 1, so the leading id field is not parsed as a count.
  warehouse.LoadFromString( s , 1);
 }
}
/*-------------
 * ShipShop
 */
public class ShipShop{
 public string fleetID;
 int pricePercent = 100;

 /// <summary>
 /// A set flag means every prefab of that kind belongs in the shop without being saved one by one;
 /// shipsUpdated stops UpdateShipsList from running again until a load or save clears it.
 /// </summary>
 bool hasAllNonPremiumShips, hasAllPremiumShips, shipsUpdated;
 List<ePlayerShip> ships;


 public int GetShipPricePercent(){ return pricePercent; }
 public void SetShipPricePercent( int p ){ pricePercent = p; }

 void UpdateShipsList(){
  if( shipsUpdated ) return;
  shipsUpdated = true;
  UnityEngine.Debug.Log( ">>>>>>>>>>>>>> UpdateShipsList " + hasAllNonPremiumShips + " " + hasAllPremiumShips );

  if( !hasAllNonPremiumShips && !hasAllPremiumShips ) return;

  // Each ship index with a prefab that is not already listed is added when its kind matches a set
  // flag; having a PremiumShip component is what counts as premium.
  for( int i=(int)eShip.i460_0l_Falcon; i<(int)eShip.i000_00_MaxShips; i++ ){
   if( ships.Contains( (ePlayerShip)i ) ) continue;
   GameObject go = ShipsManager.GetPrefab( (eShip)i, false );
   if( go == null ) continue;
   if( hasAllNonPremiumShips && hasAllPremiumShips ){ ships.Add( (ePlayerShip)i ); continue; }
   PremiumShip pr = go.GetComponent<PremiumShip>();
   if( pr != null && hasAllPremiumShips )
    ships.Add( (ePlayerShip)i );
   else
    if( pr == null && hasAllNonPremiumShips )
     ships.Add( (ePlayerShip)i );
  }
 }

 /// <summary>
 /// Takes out the ships the flags imply, so only individually added ships are saved, and clears
 /// shipsUpdated so the next GetShips or GetShipsNum adds them back.
 /// </summary>
 void StripShipsListBeforeSave(){
  shipsUpdated = false;
  if( !hasAllNonPremiumShips && !hasAllPremiumShips ) return;

  if( hasAllNonPremiumShips && hasAllPremiumShips ){
   ships.Clear();
   return;
  }
  
  for( int i=ships.Count-1; i>=0; i-- ){
   GameObject go = ShipsManager.GetPrefab( (eShip)ships[i], false );
   if( go == null ) continue;
   PremiumShip pr = go.GetComponent<PremiumShip>();
   if( pr != null && hasAllPremiumShips )
    ships.RemoveAt(i);
   else
    if( pr == null && hasAllNonPremiumShips )
     ships.RemoveAt(i);
  }

 }

 public ShipShop( string id, bool fromLoad ){
  ships = new List<ePlayerShip>();
  if( fromLoad ) LoadFromString( id );
  else fleetID = id;
 }
 public string GetSaveString(){
  StripShipsListBeforeSave();
  // Layout is id@percent@premiumFlag@nonPremiumFlag@ followed by one ship number and '@' for each
  // ship.
  string ret = fleetID + "@" + pricePercent + "@" + (hasAllPremiumShips?"1@":"0@") + (hasAllNonPremiumShips?"1@":"0@");
  foreach( ePlayerShip ps in ships ) ret += (int)ps + "@";
  return ret;
 }
 public void LoadFromString( string s ){
  shipsUpdated = false;
  string[] split = s.Split( '@' ); 
  fleetID = split[0];
  pricePercent = int.Parse( split[1] );
  hasAllPremiumShips = (split[2] == "1");
  hasAllNonPremiumShips = (split[3] == "1");
  // Ship numbers start at field 4, and j stops before the empty element left by the trailing '@'.
  // The numbers are appended to the existing list.
  for( int i=4, j=split.Length-1; i<j; i++)
   ships.Add( (ePlayerShip)int.Parse( split[i] ) );
 }
 
 public int GetShipsNum(){ UpdateShipsList();  return ships.Count; }
 public void AddShip( ePlayerShip s ){ ships.Add( s ); }
 public void RemoveShip( ePlayerShip s ){ ships.Remove( s ); }
 public ePlayerShip[] GetShips(){ 
  UpdateShipsList();
  if( ships == null || ships.Count == 0 ) return new ePlayerShip[0]; 
  return ships.ToArray();
 }
 public void AddAllPremiumShips(){ hasAllPremiumShips = true; UpdateShipsList(); }
 public void AddAllNonPremiumShips(){ hasAllNonPremiumShips = true; UpdateShipsList(); }
}
/*--------------
 * ShopManager
 */
public class ShopManager{
 /// <summary>
 /// Both lists stay null until the first AddShop or AddShipShop, or a load with a nonzero count.
 /// </summary>
 static List<Shop> shops;
 static List<ShipShop> shipShops;

 static public void Reset(){
  shops = null;
  shipShops = null;
 }

 static Shop GetPermanentShop( string fleetID ){
  if( shops != null )
   foreach( Shop sh in shops )
    if( sh.fleetIDorMaxCapacity == fleetID ) return sh;
  return null;
 }

 /// <summary>
 /// This never returns null: an id that has not been added gets the shared temporary shop, whose
 /// wares are not saved.
 /// </summary>
 static public Shop GetShop( string fleetID ){
  if( shops != null )
   foreach( Shop sh in shops )
    if( sh.fleetIDorMaxCapacity == fleetID ) return sh;
  return GetTmpShop( fleetID );
 }

 static public Shop AddShop( string fleetID ){
  if( shops == null ) shops = new List<Shop>();
  Shop sh = GetPermanentShop( fleetID );
  if( sh != null ) return sh;
  
  sh = new Shop( fleetID, false );
  shops .Add ( sh );
  return sh;
 }

 static Shop tmpShop;
 /// <summary>
 /// Only one temporary shop exists. It is relabelled with each id, and its ware counts carry over
 /// from earlier calls; Reset does not clear it.
 /// </summary>
 static public Shop GetTmpShop( string fleetID ){
  if( tmpShop == null ) tmpShop = new Shop( fleetID, false );
  else tmpShop.fleetIDorMaxCapacity = fleetID;

  return tmpShop;
 }


 static public ShipShop GetShipShop( string fleetID ){
  if( shipShops == null ) return null;
  foreach( ShipShop ss in shipShops )
   if( ss.fleetID == fleetID ) return ss;
  return null;
 }

 static public ShipShop AddShipShop( string fleetID ){
  if( shipShops == null ) shipShops = new List<ShipShop>();
  ShipShop ss = GetShipShop( fleetID );
  if( ss != null ) return ss;
  
  ss = new ShipShop( fleetID, false );
  shipShops.Add( ss );
  return ss;
 }


 /// <summary>
 /// For example, no shops and one ship shop give "0|1|" followed by that ship shop's record and
 /// '|'.
 /// </summary>
 static public string GetSaveString(){
  string ret = "";
  if( shops == null ){
   ret = "0|";
  }else{
   ret = shops.Count + "|";
   foreach( Shop sh in shops ) ret += sh.GetSaveString() + "|";
  }
  
  if( shipShops == null ) ret+="0|";
  else{
   ret+=shipShops.Count + "|";
   foreach( ShipShop ss in shipShops ) ret += ss.GetSaveString() + "|";
  }
  return ret; 
 }

 static public void LoadFromString( string s ){
  string[] split = s.Split( '|' );
  // Reset comes first, so a section with count 0 leaves its list null, as it was before any shop
  // was added.
  Reset();
  int i=0, count;
  count = int.Parse( split[i++] );
  if( count > 0 ){
   shops = new List<Shop>();
   for( int a=0; a<count; a++ ) shops.Add( new Shop( split[i++], true ) );
  }
  count = int.Parse( split[i++] );
  if( count > 0 ){
   shipShops = new List<ShipShop>();
   for( int a=0; a<count; a++ ) shipShops.Add( new ShipShop( split[i++], true ) );
  }
   
 }
}
