/// <summary>
/// Holds a prefab ID, which is empty unless passed to the constructor.
/// </summary>
class IAPPlaneInfo
{
    public string prefabID = "";


    public IAPPlaneInfo()
    {
    }

    public IAPPlaneInfo(string _prefabID)
    {
        this.prefabID = _prefabID;
    }
}
