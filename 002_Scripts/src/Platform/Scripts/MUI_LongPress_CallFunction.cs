  /*
   * Long-pressing sends the message named in functionToCall, with param, to objectToCall when both
   * are set.
   */
  using UnityEngine;

public class MUI_LongPress_CallFunction : MonoBehaviour {
  public GameObject objectToCall;
  public string functionToCall;
  public int param = 0;


  public virtual void LongPress() {

    if (objectToCall!=null && !string.IsNullOrEmpty(functionToCall)){ 
      objectToCall.SendMessage(functionToCall,param);
    } 
  }
}
