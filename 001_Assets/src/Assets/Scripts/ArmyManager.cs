/*
 * Provides a lazily created, scene-persistent lookup of equipment prefabs by nation and equipment
 * type. Init instantiates the ArmyManager prefab from Resources, keeps it across scene loads, and
 * collects the EquipmentList components on its direct children. HasNation, Has and Get each call
 * Init when no instance exists yet, then scan that list in child order.
 */
using UnityEngine;
//---------------------------------------------------------------------------------------


//---------------------------------------------------------------------------------------

public class ArmyManager : MonoBehaviour
{//=======================================
	public EquipmentList[] data;
	public static ArmyManager instance;

    static bool destroyed = false;
    public void OnDestroy()
    {
    }

    //---------------------------------------------------------------------------------------
    public static void Init ()
	{//..........................................
		// Only one instance is ever created; later calls return here.
		if(instance != null)return;
        if (destroyed)
        {
            Debug.LogError("ArmyManager.Init called after destroyed");
            return;
        }

		// The path is relative to a Resources folder, and the loaded prefab must carry an
		// ArmyManager component.
		GameObject go = GameObject.Instantiate(Resources.Load("_PARAMETERS/ArmyManager") as GameObject);
		DontDestroyOnLoad(go);
		instance = go.GetComponent<ArmyManager>();
		instance.InitLocal();

	}//.........................................

	void InitLocal()
	{//..........................................
		// Works in two passes: the first counts matching direct children to size the array, the
		// second fills it in the same order. Grandchildren are not searched.
		int n = 0;
		foreach (Transform t in transform)
		{
			if (t.GetComponent<EquipmentList>() != null)
			{
				n ++;
			}
		}
		// With no matching children the error is logged and data becomes an empty array, so every
		// lookup then returns false or null.
		if(n == 0)
		{
			Debug.LogError("Missing EquipmentList children in ArmyManager object");
			
		}
		data = new EquipmentList[n];
		n = 0;
		foreach (Transform t in transform)
		{
			if (t.GetComponent<EquipmentList>() != null)
			{
				data[n] = t.GetComponent<EquipmentList>();
				n++;
			}
		}
	}//.........................................

	public static bool HasNation (eNation nation)
	{//..........................................
		if(instance == null) Init();
		foreach(EquipmentList t in instance.data)
		{
			if((t != null)&&(t.nation == nation))
				return true;
		}
		return false;
	}//.........................................
	public static bool Has (eNation nation, eqType type)
	{//..........................................
		if(instance == null) Init();
		foreach(EquipmentList t in instance.data)
		{
			// Has uses the same Fit test as Get, so a true result means Get will find a list
			// rather than log NotFound.
			if((t != null)&&(t.Fit(nation, type)))
				return true;
		}
		return false;
	}//.........................................



	public static GameObject Get (eNation nation, eqType type)
	{//..........................................
		if(instance == null) Init();
		
		foreach(EquipmentList t in instance.data)
		{
			// The first fitting list in child order is used, even if later lists also fit.
			if((t != null)&&(t.Fit(nation, type)))
				return t.Get();
		}

		Debug.LogError("ArmyManager.NotFound " + nation.ToString() + " " + type.ToString());

		return null;

	}//.........................................


}
